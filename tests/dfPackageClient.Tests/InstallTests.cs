/*
 * Drives installs end to end, both through the main window's fields and Install button and through
 * Packages.Install with a dfPackageVersion. Each test gets a workspace folder and a repository
 * folder from Packages.NewWorkspace, and puts packages into the repository with Packages.Write.
 * The checks read the results from disk: files under AppHtml, Programs and Libraries, the Lib
 * entries of Main.sws through IniFile, and packages.json through a freshly opened
 * DataFlexWorkspace. Chilkat.Zip.Unlocked and the LibWSMoveToDeleted setting are static, so their
 * values carry into later tests.
 */
using DataFlex;
using ModelClasses;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace dfPackageClient.Tests
{
    public class InstallTests
    {
        [Fact]
        public void MainWindowInstallsFromALocalFolderAndRefusesAMissingWorkspace()
        {
            string ws = Packages.NewWorkspace(out string repository);
            dfPackageVersion pv = Packages.Write(repository, Guid.NewGuid(), Packages.Json(Guid.NewGuid(), Guid.NewGuid(), Packages.AppHTML));

            using (dfpClientForm form = new dfpClientForm())
            {
                form.Show();
                form.Controls["workspaceTxt"].Text = Path.Combine(ws, "Main.sws");
                form.Controls["repositoryTxt"].Text = repository;
                form.Controls["packageTxt"].Text = pv.packageFileName;
                // The texts returned by CloseDialogs are checked in order: the install report
                // first, then the form's own message.
                var texts = Packages.CloseDialogs(((Button)form.Controls["installBtn"]).PerformClick);
                Assert.Contains("Installation Completed", texts[0]);
                Assert.Equal("Package installed", texts[1]);
                Assert.True(File.Exists(Path.Combine(ws, "AppHtml", "js", "demo.js")));

                // a repository address shorter than "http://"
                Directory.SetCurrentDirectory(ws);
                Directory.CreateDirectory("r");
                form.Controls["repositoryTxt"].Text = "r";
                form.Controls["packageTxt"].Text = Packages.Write("r", Guid.NewGuid(), Packages.Json(Guid.NewGuid(), Guid.NewGuid(), Packages.AppHTML)).packageFileName;
                Assert.Equal("Package installed", Packages.CloseDialogs(((Button)form.Controls["installBtn"]).PerformClick)[1]);

                // An empty field makes the DataFlexWorkspace constructor throw, so the only dialog
                // is the form's error box.
                form.Controls["workspaceTxt"].Text = "";
                texts = Packages.CloseDialogs(((Button)form.Controls["installBtn"]).PerformClick);
                Assert.StartsWith("Unable to open workspace", Assert.Single(texts));
            }
        }

        [Fact]
        public void InstallsLibWSSrcAppHTMLAndBinComponentsAndRecordsThePackage()
        {
            string ws = Packages.NewWorkspace(out string repository);
            Guid versionId = Guid.NewGuid();
            dfPackageVersion pv = Packages.Write(repository, versionId, Packages.Json(Guid.NewGuid(), versionId, Packages.LibWS, Packages.Src, Packages.AppHTML, Packages.Bin));

            Assert.True(Packages.Install(pv, out string log), log);

            string lib = Path.Combine(ws, "Libraries", "DemoLib");
            Assert.True(File.Exists(Path.Combine(lib, "AppSrc", "DemoLib.pkg")));
            // The library is expected to be unpacked under Libraries\\DemoLib, with no copy of its
            // zip left behind.
            Assert.False(File.Exists(Path.Combine(lib, "DemoLib.zip")));
            Assert.Equal("19.1", new IniFile(Path.Combine(lib, "DemoLib.sws")).Read("Version", "Properties"));
            IniFile sws = new IniFile(Path.Combine(ws, "Main.sws"));
            // Lib1 is the package's library and Lib2 the PackageManager library, where the Src
            // component's demo.pkg is expected.
            Assert.Equal("Libraries\\DemoLib\\DemoLib.sws", sws.Read("Lib1", "Libraries"));
            Assert.Equal("Libraries\\PackageManager\\PackageManager.sws", sws.Read("Lib2", "Libraries"));
            Assert.True(File.Exists(Path.Combine(ws, "Libraries", "PackageManager", "AppSrc", "demo.pkg")));
            Assert.True(File.Exists(Path.Combine(ws, "AppHtml", "js", "demo.js")));
            Assert.True(File.Exists(Path.Combine(ws, "Programs", "demo.dll")));

            // Reopening the workspace reads packages.json from disk, so this checks what was
            // saved.
            WorkspacePackage installed = Assert.Single(new DataFlexWorkspace(Path.Combine(ws, "Main.sws")).PackagesConfig.Packages);
            Assert.Equal(versionId, installed.PackageVersionId);
            Assert.Equal(repository, installed.SourceRepository.Address);
            Assert.True(File.Exists(Path.Combine(ws, "packages", "Installed", versionId.ToString())));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpgradeUninstallsThePreviousVersion(bool libWSMoveToDeleted)
        {
            // With true, the old library is expected to be moved into Libraries\\Backup; with
            // false, it is expected to be deleted.
            Properties.Settings.Default.LibWSMoveToDeleted = libWSMoveToDeleted;
            string ws = Packages.NewWorkspace(out string repository);
            Guid packageId = Guid.NewGuid(), v1 = Guid.NewGuid(), v2 = Guid.NewGuid();
            Assert.True(Packages.Install(Packages.Write(repository, v1, Packages.Json(packageId, v1, Packages.LibWS, Packages.AppHTML)), out string log), log);
            // v1's zip has no old.txt, so its absence afterwards shows the old library folder was
            // removed rather than overwritten.
            File.WriteAllText(Path.Combine(ws, "Libraries", "DemoLib", "old.txt"), "v1");

            // v2 shares the package id but has no AppHTML part, so v1's demo.js must go with the
            // uninstall.
            Assert.True(Packages.Install(Packages.Write(repository, v2, Packages.Json(packageId, v2, Packages.LibWS)), out log), log);

            Assert.False(File.Exists(Path.Combine(ws, "Libraries", "DemoLib", "old.txt")));
            Assert.False(File.Exists(Path.Combine(ws, "AppHtml", "js", "demo.js")));
            string backup = Path.Combine(ws, "Libraries", "Backup");
            Assert.Equal(libWSMoveToDeleted, Directory.Exists(backup) && Directory.GetFiles(backup, "old.txt", SearchOption.AllDirectories).Length == 1);
            IniFile sws = new IniFile(Path.Combine(ws, "Main.sws"));
            Assert.Equal("Libraries\\DemoLib\\DemoLib.sws", sws.Read("Lib1", "Libraries"));
            // Neither version has a Src part, so no second entry may appear, and in particular no
            // duplicate DemoLib.
            Assert.Equal("", sws.Read("Lib2", "Libraries"));
            Assert.Equal(v2, Assert.Single(new DataFlexWorkspace(Path.Combine(ws, "Main.sws")).PackagesConfig.Packages).PackageVersionId);
        }

        [Fact]
        public void RefusedPackagesAreToldInTheLog()
        {
            Packages.NewWorkspace(out string repository);
            Guid versionId = Guid.NewGuid();
            // An AppHTML folder that climbs out with ..\\ and a LibWS part naming a zip the
            // package lacks; both must be refused.
            var outside = new { Type = "AppHTML", AppHTML = new { Folder = "..\\x", fileName = "demo.js" } };
            var missing = new { Type = "LibWS", LibWS = new { File = "Missing.zip", Folder = "DemoLib", SWS = "DemoLib.sws" } };
            string log;

            // False makes the zip's UnlockComponent fail, so the install is expected to fail with
            // the unlock message.
            Chilkat.Zip.Unlocked = false;
            Assert.False(Packages.Install(Packages.Write(repository, versionId, Packages.Json(Guid.NewGuid(), versionId, Packages.AppHTML)), out log));
            Assert.Contains("Failed to unlock zip!", log);

            Chilkat.Zip.Unlocked = true;
            // The three bad packages, with null JSON, a missing LibWS zip and an outside AppHTML
            // folder, are each expected to fail with the same message.
            foreach (string json in new[] { null, Packages.Json(Guid.NewGuid(), versionId, missing), Packages.Json(Guid.NewGuid(), versionId, outside) })
            {
                Assert.False(Packages.Install(Packages.Write(repository, versionId, json), out log));
                Assert.Contains("Install failed: Not a valid package!", log);
            }
            // x directly under the home folder is where AppHtml\\..\\x would land, so it must not
            // exist.
            Assert.False(Directory.Exists(Path.Combine(dfpClientForm.dfws.WorkspaceHomePath(), "x")));
        }

        [Fact]
        public void InstallsFromAnHttpRepositoryAndFailsTheDownloadOfAnUnknownId()
        {
            Packages.NewWorkspace(out string repository);
            // Port 0 lets the system pick a free port, which is read and released for the server
            // to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Main loops forever, so it runs on a background thread that does not keep the test
            // process alive.
            new Thread(() => PackageRepository.Program.Main(new[] { repository, port.ToString() })) { IsBackground = true }.Start();
            // Waits up to 50 × 100 ms, five seconds, for the listener to accept connections.
            for (int i = 0; i < 50 && !Listening(port); i++)
            {
                Thread.Sleep(100);
            }
            dfpClientForm.currentRepositoryAddress = "http://localhost:" + port + "/";

            Guid versionId = Guid.NewGuid();
            dfPackageVersion pv = Packages.Write(repository, versionId, Packages.Json(Guid.NewGuid(), versionId, Packages.AppHTML));
            // LocalFilePath is cleared so that the package can only come from the http repository.
            pv.LocalFilePath = null;
            Assert.True(Packages.Install(pv, out string log), log);

            // No zip in the folder carries this id, so the server answers 404, which is expected
            // to be logged as Download Failed.
            pv.Id = Guid.NewGuid();
            Assert.False(Packages.Install(pv, out log));
            Assert.Contains("Download Failed", log);
        }

        /// <summary>
        /// True once a TCP connection to the port succeeds; the connection is closed at once.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
