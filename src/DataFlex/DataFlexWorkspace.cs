/*
 * Opens a DataFlex workspace from its .sws file. The constructor reads Version and the ConfigFile
 * path from the .sws, then reads Home and three folder paths from that config file. It also loads
 * packages/packages.json below the home folder when that file exists. Libraries live in the .sws
 * as numbered keys Lib1, Lib2, … under [Libraries], and each library method rereads them from disk
 * through IniFile. Package changes stay in PackagesConfig in memory until a call with save set
 * writes the whole list back as indented JSON.
 */
using ModelClasses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace DataFlex
{
    // a DataFlex workspace: its .sws file, the Config.ws that it names and the packages installed in it
    public class DataFlexWorkspace
    {
        public string wsPath;
        public string dfVersion;
        /// <summary>
        /// Kept as Config.ws spells them, not resolved; a workspace made by CreateNewWorkspace
        /// holds values such as .\\AppSrc, which FullyQualifiedWsPath turns into a full path.
        /// </summary>
        public string AppSrcPath;
        public string AppHtmlPath;
        public string ProgramPath;
        /// <summary>
        /// Starts as an empty list and is replaced by the contents of packages.json when that file
        /// exists.
        /// </summary>
        public WorkspacePackagesConfig PackagesConfig;
        private readonly string swsFile;
        /// <summary>
        /// Full path of Config.ws's Home value, taken relative to Config.ws's own folder rather
        /// than to the .sws folder.
        /// </summary>
        private readonly string homePath;

        public DataFlexWorkspace(string swsPath)
        {
            // Checked first because IniFile reads a missing file as empty strings, so a wrong path
            // would otherwise give a workspace built from empty values.
            if (!File.Exists(swsPath))
            {
                throw new FileNotFoundException("Workspace file not found [" + swsPath + "]");
            }
            swsFile = Path.GetFullPath(swsPath);
            wsPath = Path.GetDirectoryName(swsFile);

            IniFile sws = new IniFile(swsFile);
            dfVersion = sws.Read("Version", "Properties");
            string configFile = Path.GetFullPath(Path.Combine(wsPath, sws.Read("ConfigFile", "WorkspacePaths")));

            IniFile config = new IniFile(configFile);
            // Example: with the .sws in C:\\ws and ConfigFile=.\\Programs\\Config.ws, Home=..\\
            // resolves against C:\\ws\\Programs to C:\\ws\\.
            homePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(configFile), config.Read("Home", "Workspace")));
            AppSrcPath = config.Read("AppSrcPath", "Workspace");
            AppHtmlPath = config.Read("AppHTMLPath", "Workspace");
            ProgramPath = config.Read("ProgramPath", "Workspace");

            PackagesConfig = new WorkspacePackagesConfig();
            if (File.Exists(PackagesConfigFile()))
            {
                PackagesConfig = JsonConvert.DeserializeObject<WorkspacePackagesConfig>(File.ReadAllText(PackagesConfigFile()));
            }
        }

        /// <summary>
        /// Creates Programs, AppSrc and AppHtml under folder, writes Config.ws into Programs and
        /// the .sws into folder, then opens the result through the constructor. Existing files are
        /// updated key by key, since IniFile.Write keeps their other lines.
        /// </summary>
        public static DataFlexWorkspace CreateNewWorkspace(string dfVersion, string folder, string swsFileName, string name)
        {
            string programPath = Path.Combine(folder, "Programs");
            Directory.CreateDirectory(programPath);
            Directory.CreateDirectory(Path.Combine(folder, "AppSrc"));
            Directory.CreateDirectory(Path.Combine(folder, "AppHtml"));

            IniFile config = new IniFile(Path.Combine(programPath, "Config.ws"));
            config.Write("Home", "..\\", "Workspace");
            config.Write("AppSrcPath", ".\\AppSrc", "Workspace");
            config.Write("AppHTMLPath", ".\\AppHtml", "Workspace");
            config.Write("ProgramPath", ".\\Programs", "Workspace");

            string swsPath = Path.Combine(folder, swsFileName);
            IniFile sws = new IniFile(swsPath);
            sws.Write("Version", dfVersion, "Properties");
            sws.Write("Description", name, "Properties");
            sws.Write("ConfigFile", ".\\Programs\\Config.ws", "WorkspacePaths");

            return new DataFlexWorkspace(swsPath);
        }

        public string WorkspaceHomePath()
        {
            return homePath;
        }

        /// <summary>
        /// Example: with home C:\\ws\\, .\\AppSrc gives C:\\ws\\AppSrc; a rooted path replaces
        /// homePath in Path.Combine.
        /// </summary>
        public string FullyQualifiedWsPath(string path)
        {
            return Path.GetFullPath(Path.Combine(homePath, path));
        }

        public bool FindLibrary(string library)
        {
            return Libraries().Exists(l => l.Equals(library, StringComparison.OrdinalIgnoreCase));
        }

        public void AddLibrary(string library)
        {
            if (!FindLibrary(library))
            {
                // The new key follows the unbroken run, so with Lib1 and Lib2 present it writes
                // Lib3.
                new IniFile(swsFile).Write("Lib" + (Libraries().Count + 1), library, "Libraries");
            }
        }

        public void RemoveLibrary(string library)
        {
            IniFile sws = new IniFile(swsFile);
            List<string> libraries = Libraries();
            int count = libraries.Count;
            // Removes every entry that matches without regard to case, duplicates included; count
            // keeps the old length so the loop can delete the keys left over.
            libraries.RemoveAll(l => l.Equals(library, StringComparison.OrdinalIgnoreCase));

            // keep the numbering without gaps
            for (int i = 0; i < count; i++)
            {
                // Example: with Lib1=A, Lib2=B, Lib3=C, removing B writes Lib1=A and Lib2=C, then
                // deletes Lib3.
                if (i < libraries.Count)
                {
                    sws.Write("Lib" + (i + 1), libraries[i], "Libraries");
                }
                else
                {
                    sws.DeleteKey("Lib" + (i + 1), "Libraries");
                }
            }
        }

        public void AddPackage(WorkspacePackage pkg, bool save)
        {
            PackagesConfig.Packages.Add(pkg);
            if (save)
            {
                SavePackagesConfig();
            }
        }

        public void RemovePackage(Guid packageVersionId, bool save)
        {
            PackagesConfig.Packages.RemoveAll(p => p.PackageVersionId == packageVersionId);
            if (save)
            {
                SavePackagesConfig();
            }
        }

        private List<string> Libraries()
        {
            IniFile sws = new IniFile(swsFile);
            List<string> libraries = new List<string>();
            string lib = sws.Read("Lib1", "Libraries");
            // Reading stops at the first missing or empty LibN, so with Lib1 and Lib3 but no Lib2,
            // Lib3 is invisible to every method here.
            while (!string.IsNullOrEmpty(lib))
            {
                libraries.Add(lib);
                lib = sws.Read("Lib" + (libraries.Count + 1), "Libraries");
            }
            return libraries;
        }

        private string PackagesConfigFile()
        {
            return Path.Combine(homePath, "packages", "packages.json");
        }

        private void SavePackagesConfig()
        {
            // The packages folder is created first because a new workspace has none.
            Directory.CreateDirectory(Path.GetDirectoryName(PackagesConfigFile()));
            File.WriteAllText(PackagesConfigFile(), JsonConvert.SerializeObject(PackagesConfig, Formatting.Indented));
        }
    }
}
