/*
 * Describes one package version to install; dfpClientForm fills it from its repository and package
 * fields.
 */
using System;

namespace ModelClasses
{
    public class dfPackage
    {
        public string Name { get; set; }
    }

    public class dfPackageVersion
    {
        public Guid Id { get; set; }
        public dfPackage Package { get; set; }
        public string packageFileName { get; set; }
        public string LocalFilePath { get; set; }
    }
}
