/*
 * Holds what packages.json records for a workspace: a WorkspacePackagesConfig with a list of
 * WorkspacePackage entries, each naming its package and version ids and the repository it came
 * from.
 */
using System;
using System.Collections.Generic;

namespace ModelClasses
{
    // a package installed in a workspace
    public class WorkspacePackage
    {
        public string Name { get; set; }
        public Guid PackageId { get; set; }
        public Guid PackageVersionId { get; set; }
        public WorkspacePackageStatus Status { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Starts as an empty object, so a new entry has one to set Address on.
        /// </summary>
        public WorkspacePackageRepository SourceRepository { get; set; } = new WorkspacePackageRepository();
    }

    public enum WorkspacePackageStatus
    {
        Installed
    }

    public class WorkspacePackageRepository
    {
        public string Address { get; set; }
    }

    // the list of packages installed in a workspace
    public class WorkspacePackagesConfig
    {
        public List<WorkspacePackage> Packages { get; set; } = new List<WorkspacePackage>();
    }
}
