/*
 * Gives the shapes that a package's package.json deserializes into: an id, a package id, a name, a
 * version and a list of components. Each component states its kind in Type and carries its details
 * in the property of that kind. A LibWS part names a file, folder and .sws. A Source part names a
 * file, and an AppHTML part a folder and file. Binaries names a zip and lists its files, each as
 * COM, .NET or shared logic.
 */
using System;
using System.Collections.Generic;

namespace ModelClasses
{
    // the package.json of a package
    public class dfPackageInfo
    {
        public Guid Id { get; set; }
        public Guid PackageId { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public List<dfPackageInfoComponent> Components { get; set; }
    }

    public class dfPackageInfoComponent
    {
        // LibWS, Src, AppHTML or Bin
        public string Type { get; set; }
        public dfPackageInfoComponent_LibWS LibWS { get; set; }
        public dfPackageInfoComponent_Source Source { get; set; }
        public dfPackageInfoComponent_AppHTML AppHTML { get; set; }
        public dfPackageInfoComponent_Binaries Binaries { get; set; }
    }

    public class dfPackageInfoComponent_LibWS
    {
        public string File { get; set; }
        public string Folder { get; set; }
        public string SWS { get; set; }
    }

    public class dfPackageInfoComponent_Source
    {
        public string fileName { get; set; }
    }

    public class dfPackageInfoComponent_AppHTML
    {
        public string Folder { get; set; }
        public string fileName { get; set; }
    }

    public class dfPackageInfoComponent_Binaries
    {
        public string zipFileName { get; set; }
        public List<dfPackageInfoComponent_Binary> Files { get; set; }
    }

    public class dfPackageInfoComponent_Binary
    {
        public string fileName { get; set; }
        public dfPackageInfoComponent_Binary_Type type { get; set; }
    }

    public enum dfPackageInfoComponent_Binary_Type
    {
        COM,
        dotnet,
        SharedLogic
    }
}
