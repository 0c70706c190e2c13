/*
 * Test helpers that build a fresh DataFlex workspace and a repository folder, write package
 * archives whose contents match component descriptors, and run an install the way the program
 * does. NewWorkspace stores the workspace and repository in static fields of dfpClientForm, so it
 * must be called before Write and Install, and tests must not run in parallel. Json describes the
 * package, Write zips it together with every component's files, and Install hands the result to
 * InstallPackageForm. CloseDialogs uses a timer to close the windows the install opens and
 * collects their texts.
 */
using DataFlex;
using dfPackageClient;
using ModelClasses;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dfPackageClient.Tests
{
    // builds workspaces and packages in a temporary folder, and runs installs as the program does
    static class Packages
    {
        /// <summary>
        /// Each descriptor names a file that Write places in the archive: DemoLib.zip with
        /// DemoLib.sws, demo.pkg, js content demo.js, and bin.zip holding demo.dll.
        /// </summary>
        public static readonly object LibWS = new { Type = "LibWS", LibWS = new { File = "DemoLib.zip", Folder = "DemoLib", SWS = "DemoLib.sws" } };
        public static readonly object Src = new { Type = "Src", Source = new { fileName = "demo.pkg" } };
        public static readonly object AppHTML = new { Type = "AppHTML", AppHTML = new { Folder = "js", fileName = "demo.js" } };
        public static readonly object Bin = new { Type = "Bin", Binaries = new { zipFileName = "bin.zip", Files = new[] { new { fileName = "demo.dll", type = "SharedLogic" } } } };

        public static string NewFolder()
        {
            // A new GUID per call keeps folders distinct between tests; nothing here deletes them.
            string folder = Path.Combine(Path.GetTempPath(), "dfpTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        // a new workspace, set as the main window sets it, and a repository folder beside it
        public static string NewWorkspace(out string repository)
        {
            string folder = NewFolder();
            dfpClientForm.dfws = DataFlexWorkspace.CreateNewWorkspace("19.1", folder, "Main.sws", "Main");
            repository = NewFolder();
            dfpClientForm.currentRepositoryAddress = repository;
            Chilkat.Zip.Unlocked = true;
            return folder;
        }

        public static string Json(Guid packageId, Guid versionId, params object[] components)
        {
            // Id carries the version id and PackageId the package id; name and version are fixed,
            // and components are serialized in the order given.
            return JsonConvert.SerializeObject(new { Id = versionId, PackageId = packageId, Name = "Demo", Version = "1.0", Components = components });
        }

        // <repository>\<versionId>.zip holding package.json (none where json is null) and every component's files
        public static dfPackageVersion Write(string repository, Guid versionId, string json)
        {
            // The library and binaries entries are themselves zips nested inside the outer
            // archive, and the library workspace declares Version 18.0.
            List<(string, byte[])> entries = new List<(string, byte[])>
            {
                ("DemoLib.zip", Zip(("DemoLib.sws", Text("[Properties]\r\nVersion=18.0\r\n")), ("AppSrc/DemoLib.pkg", Text("lib")))),
                ("demo.pkg", Text("src")),
                ("demo.js", Text("html")),
                ("bin.zip", Zip(("demo.dll", Text("bin")))),
            };
            // A null json yields an archive without package.json, for tests of packages that lack
            // it.
            if (json != null)
            {
                entries.Add(("package.json", Text(json)));
            }
            string fileName = versionId + ".zip";
            File.WriteAllBytes(Path.Combine(repository, fileName), Zip(entries.ToArray()));
            // The returned version points at the archive just written, so Install reads it from
            // the repository folder.
            return new dfPackageVersion { Id = versionId, Package = new dfPackage { Name = "Demo" }, packageFileName = fileName, LocalFilePath = Path.Combine(repository, fileName) };
        }

        public static bool Install(dfPackageVersion pv, out string log)
        {
            bool result = false;
            // The log is the first text collected, from the first window closed; if no window
            // closes, indexing the empty list throws.
            log = CloseDialogs(() => result = InstallPackageForm.RequestInstallPackage(pv).RunInstall())[0];
            return result;
        }

        // runs action, closing the install window once it may be closed and each myOkBox, and returns their texts
        public static List<string> CloseDialogs(Action action)
        {
            List<string> texts = new List<string>();
            // A Windows Forms timer only ticks while the UI thread pumps messages, so action must
            // show a modal window or run a message loop for dialogs to be closed.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The list is copied first because closing a form changes Application.OpenForms
                // during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // The install window is left open until its close button is enabled, that is,
                    // until the install has finished.
                    if ((form is InstallPackageForm && form.Controls["closeBtn"].Enabled) || form is myOkBox)
                    {
                        texts.Add(form.Controls[form is myOkBox ? "msgLabel" : "logMessages"].Text);
                        form.Close();
                    }
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return texts;
        }

        private static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        private static byte[] Zip(params (string name, byte[] data)[] entries)
        {
            using (MemoryStream output = new MemoryStream())
            {
                // leaveOpen is true so the stream can still be read after the archive is disposed,
                // which writes the zip's central directory.
                using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    foreach ((string name, byte[] data) in entries)
                    {
                        using (Stream entry = zip.CreateEntry(name).Open())
                        {
                            entry.Write(data, 0, data.Length);
                        }
                    }
                }
                return output.ToArray();
            }
        }
    }
}
