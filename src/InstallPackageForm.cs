/*
 * Installs one package version into the current workspace from a modal log window, running the
 * work on a BackgroundWorker so progress text can stream into the text box. RunInstall shows the
 * dialog, and its Load handler starts the worker. The worker obtains the package archive, either
 * by HTTP download or by copying a local file into the workspace "packages" folder, and then hands
 * it to InstallPackage. InstallPackage opens the archive and calls InstallPackageFromZip, which
 * first uninstalls any installed version with the same PackageId, then installs each component,
 * registers the package and stores its package.json for later uninstalls. The errorEncountered and
 * installSuccess flags are set during the run and read by RunInstall once the user closes the
 * dialog.
 */
using DataFlex;
using ModelClasses;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net.Http;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace dfPackageClient
{
    public partial class InstallPackageForm : Form
    {
        /// <summary>
        /// Static, so every instance shares it, and it is replaced each time StartWorkerForInstall
        /// runs. InstallPackage, InstallPackageFromZip and UninstallPackage all report through it,
        /// so they need it to exist before they are called.
        /// </summary>
        public static BackgroundWorker _worker;
        /// <summary>
        /// Set to true only by the completion handler, and only when the worker finished with no
        /// error recorded.
        /// </summary>
        private bool installSuccess;
        /// <summary>
        /// Written on the worker thread by DoAsyncInstall and on the UI thread by the completion
        /// handler. RunInstall reads it only after ShowDialog returns, which is after the worker
        /// has completed.
        /// </summary>
        private bool errorEncountered;
        /// <summary>
        /// Public so the worker can read it from the form instance passed as the worker argument.
        /// </summary>
        public dfPackageVersion packageVersion;

        public InstallPackageForm(dfPackageVersion pv)
        {
            InitializeComponent();
            packageVersion = pv;
        }

        /// <summary>
        /// Only constructs the form. The caller must still call RunInstall to show it and perform
        /// the install.
        /// </summary>
        public static InstallPackageForm RequestInstallPackage(dfPackageVersion pv)
        {
            InstallPackageForm ipf = new InstallPackageForm(pv);
            return ipf;
        }

        /// <summary>
        /// Blocks in ShowDialog for the whole install; the worker starts from the Load event. The
        /// dialog has no control box, so it stays open until the Close button is enabled by the
        /// completion handler and then clicked. An error recorded anywhere overrides the success
        /// flag.
        /// </summary>
        public bool RunInstall()
        {
            installSuccess = false;
            errorEncountered = false;

            // Keeps the dialog open while the worker runs; _worker_RunWorkerCompleted enables the
            // button again.
            closeBtn.Enabled = false;
            StartPosition = FormStartPosition.CenterParent;
            ShowDialog();

            if (errorEncountered)
            {
                return false;
            }

            return installSuccess;
        }

        /// <summary>
        /// Any previous worker is disposed and a new one is wired to this form's handlers. The form
        /// itself is passed as the argument, and DoAsyncInstall casts it back.
        /// </summary>
        private void StartWorkerForInstall()
        {
            if (_worker != null)
            {
                _worker.Dispose();
            }

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;

            _worker.DoWork += new DoWorkEventHandler(this._worker_DoInstall);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this._worker_RunWorkerCompleted);
            _worker.ProgressChanged += new ProgressChangedEventHandler(this._worker_ProgressChanged);

            // If starting the worker throws, the failure is recorded in the flags that RunInstall
            // reads.
            try
            {
                _worker.RunWorkerAsync(this);
            }
            catch (Exception)
            {
                installSuccess = false;
                errorEncountered = true;
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so
        /// touching the text box is allowed. The percentage argument is ignored; only the message
        /// text in UserState is shown.
        /// </summary>
        private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            logMessages.AppendText(e.UserState + "\n");
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns or throws. e.Error holds any exception that
        /// escaped DoAsyncInstall, for example one thrown by File.Copy in the local-file branch.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                errorEncountered = true;
                logMessages.AppendText("Installation Cancelled" + "\n");
            }
            else if (e.Error != null)
            {
                errorEncountered = true;
                logMessages.AppendText("Error Installing: " + e.Error.Message + "\n");
            }
            else
            {
                // DoWork can finish normally yet have recorded a failure in errorEncountered, so
                // success is set only when no error was recorded.
                if (errorEncountered == false)
                {
                    installSuccess = true;
                }
            }

            closeBtn.Enabled = true;
        }

        private void DoAsyncInstall(object sender, DoWorkEventArgs e)
        {
            InstallPackageForm installForm = e.Argument as InstallPackageForm;
            if (installForm == null)
            {
                throw new Exception("Error Installing");
            }

            dfPackageVersion pv = installForm.packageVersion;
            _worker.ReportProgress(0, "Installing Package [" + pv.Package.Name + "]");

            _worker.ReportProgress(10, "Downloading Package from repository");

            bool fileInstallSuccess = false;
            HttpResponseMessage response;
            FileStream fs = null;

            // The same folder is computed again in InstallPackage and InstallPackageFromZip, so
            // all three must stay in step.
            string pkgFolder = Path.Combine(dfpClientForm.dfws.WorkspaceHomePath(), "packages");
            string tempPackageFile = Path.Combine(pkgFolder, pv.packageFileName);
            
            // CreateDirectory does nothing when the folder already exists, so only the Exists
            // check below can detect a failure.
            System.IO.Directory.CreateDirectory(pkgFolder);
            if (!Directory.Exists(pkgFolder))
            {
                _worker.ReportProgress(10, "Unable to create packages folder");
                _worker.ReportProgress(10, "Install aborted");
                return;
            }

            if (dfpClientForm.currentRepositoryAddress.ToUpper().StartsWith("HTTP://") || dfpClientForm.currentRepositoryAddress.ToUpper().StartsWith("HTTPS://"))
            {
                // The address becomes the base URI, so the relative API paths below resolve
                // against it. The GetAsync calls block the worker thread through .Result, not the
                // UI thread.
                HttpClient hc = new HttpClient();
                hc.BaseAddress = new Uri(dfpClientForm.currentRepositoryAddress);

                // get file details - not used at the moment
                string getPackageDetailsAPI = "api/Packages/GetPackage?packageVersionId=" + pv.Id.ToString().ToUpper();
                response = hc.GetAsync(getPackageDetailsAPI).Result;

                // get file from server
                string getPackagePayloadAPI = "api/Packages/GetPackagePayload?packageVersionId=" + pv.Id.ToString().ToUpper();
                // The version Id is sent in upper case as the packageVersionId query value.
                response = hc.GetAsync(getPackagePayloadAPI).Result;
                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        // Disposing the content releases the response body once the copy and
                        // install have finished.
                        using (HttpContent content = response.Content)
                        {
                            try
                            {
                                // A stale archive from an earlier install is removed first. If it
                                // cannot be removed, the install stops before anything is written.
                                if (File.Exists(tempPackageFile))
                                {
                                    _worker.ReportProgress(10, "Deleting old package file before download");
                                    File.Delete(tempPackageFile);
                                    if (File.Exists(tempPackageFile))
                                    {
                                        _worker.ReportProgress(10, "Unable to delete package file before download");
                                        _worker.ReportProgress(10, "Install aborted");
                                        return;
                                    }
                                }

                                fs = new FileStream(tempPackageFile, FileMode.Create, FileAccess.Write, FileShare.None);
                                // Waiting on the copy keeps the code sequential on the worker
                                // thread. A failure here surfaces as an exception and is handled
                                // by the catch blocks below.
                                content.CopyToAsync(fs).Wait();
                                System.Threading.Thread.Sleep(1000);
                                if (fs != null)
                                {
                                    fs.Flush();
                                    // The stream must be closed before InstallPackage opens the
                                    // same file as a zip.
                                    fs.Close();
                                }

                                fileInstallSuccess = InstallPackage(tempPackageFile);
                            }
                            catch (Exception)
                            {
                                // Releases the file handle on any failure, then rethrows so the
                                // outer catch reports it. An exception thrown by InstallPackage
                                // itself, such as a failed zip unlock, also ends up reported as
                                // "Download Failed".
                                if (fs != null)
                                {
                                    fs.Close();
                                }
                                throw;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        errorEncountered = true;
                        _worker.ReportProgress(0, "Download Failed");
                        _worker.ReportProgress(0, ex.Message);
                    }

                    // fileInstallSuccess is still false after any download error as well, so a
                    // failed download logs both "Download Failed" and "Installation Failed".
                    if (fileInstallSuccess == false)
                    {
                        errorEncountered = true;
                        _worker.ReportProgress(0, "Installation Failed");
                    }
                }
                else
                {
                    errorEncountered = true;
                    _worker.ReportProgress(10, "Download Failed");
                }

                if (errorEncountered == false)
                {
                    _worker.ReportProgress(10, "Installation Completed");
                }
            }
            else
            {
                // Local or non-HTTP repository: the same stale-file cleanup, then a copy from the
                // version's LocalFilePath.
                if (File.Exists(tempPackageFile))
                {
                    _worker.ReportProgress(10, "Deleting old package file before download");
                    File.Delete(tempPackageFile);
                    if (File.Exists(tempPackageFile))
                    {
                        _worker.ReportProgress(10, "Unable to delete package file before download");
                        _worker.ReportProgress(10, "Install aborted");
                        return;
                    }
                }

                // Overwrite is allowed. Exceptions from the copy are not caught here, so they end
                // the worker and appear as "Error Installing: ..." in the completion handler.
                File.Copy(pv.LocalFilePath, tempPackageFile, true);
                if (File.Exists(tempPackageFile))
                {
                    fileInstallSuccess = InstallPackage(tempPackageFile);
                }
                else
                {
                    _worker.ReportProgress(10, "Download Failed");
                    _worker.ReportProgress(10, "Install aborted");
                }

                if (fileInstallSuccess == false)
                {
                    errorEncountered = true;
                    _worker.ReportProgress(0, "Installation Failed");
                }

                if (errorEncountered == false)
                {
                    _worker.ReportProgress(10, "Installation Completed");
                }
            }
        }

        /// <summary>
        /// DoWork handler; it forwards to DoAsyncInstall.
        /// </summary>
        private void _worker_DoInstall(object sender, DoWorkEventArgs e)
        {
            DoAsyncInstall(sender, e);
        }

        /// <summary>
        /// Returns false when the archive cannot be opened or when InstallPackageFromZip throws or
        /// returns false. In those cases the error message is written to the log rather than
        /// thrown. Only the unlock failure throws to the caller.
        /// </summary>
        public bool InstallPackage(string packageFileName)
        {
            _worker.ReportProgress(0, "Installing Package");

            Chilkat.Zip zip = new Chilkat.Zip();
            bool success;

            bool unlockSuccess;

            unlockSuccess = zip.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            if (!unlockSuccess)
            {
                {
                    throw new Exception("Failed to unlock zip!");
                }
            }

            string pkgFolder = Path.Combine(dfpClientForm.dfws.WorkspaceHomePath(), "packages");
            // DoAsyncInstall passes a full path, and Path.Combine returns a rooted second argument
            // unchanged. For example, "C:\ws\packages\a.zip" stays "C:\ws\packages\a.zip". A bare
            // file name would instead be resolved inside the packages folder.
            string zipfile = Path.Combine(pkgFolder, packageFileName);
            success = zip.OpenZip(zipfile);
            if (true != success)
            {
                zip.CloseZip();
                _worker.ReportProgress(0, "Error opening Package");
                _worker.ReportProgress(0, zip.LastErrorText);
                return false;
            }

            bool result = false;
            // Exceptions from the component install become a logged message and a false result.
            // Only the outer Exception.Message is logged, so for "Not a valid package!" the inner
            // detail is not shown.
            try
            {
                result = InstallPackageFromZip(zip);
            }
            catch (Exception ex)
            {
                _worker.ReportProgress(0, "Install failed: " + ex.Message);
            }
            // Reached on both success and failure, because the catch above does not rethrow.
            zip.CloseZip();

            return result;
        }

        /// <summary>
        /// Reads package.json from the archive root and validates it. It then removes any installed
        /// version with the same PackageId and installs each component in listed order. Finally it
        /// records the package in the workspace. A throw partway through stops the loop, and
        /// components already extracted stay in place.
        /// </summary>
        public bool InstallPackageFromZip(Chilkat.Zip zip)
        {
            bool success;
            dfPackageInfo pkgconfig;

            // get package.json from package
            Chilkat.ZipEntry packageJsonEntry = zip.FirstMatchingEntry("package.json");
            if (packageJsonEntry == null)
            {
                throw new Exception("Not a valid package!", new Exception("unable to find package.json"));
            }
            // The first argument is passed as 0 and the text is decoded as UTF-8. A null or empty
            // result is treated as an invalid package.
            string pkgJSON = packageJsonEntry.UnzipToString(0, "utf-8");
            if (string.IsNullOrEmpty(pkgJSON))
            {
                throw new Exception("Not a valid package!", new Exception("unable to read package.json"));
            }
            try
            {
                pkgconfig = JsonConvert.DeserializeObject<dfPackageInfo>(pkgJSON);
            }
            catch (Exception)
            {
                throw new Exception("Not a valid package!", new Exception("unable to parse package.json"));
            }

            // uninstall any previous version
            List<WorkspacePackage> wsPackages = dfpClientForm.dfws.PackagesConfig.Packages.Where(s => s.PackageId.Equals(pkgconfig.PackageId)).ToList();
            if ((wsPackages != null) && (wsPackages.Count() > 0))
            {
                foreach (var wsPackage in wsPackages)
                {
                    Console.WriteLine("Uninstall Id[{0}]", wsPackage.PackageVersionId);
                    try
                    {
                        UninstallPackage(wsPackage);
                    }
                    catch (Exception ex)
                    {
                        // Any uninstall failure aborts the whole install, wrapped with the package
                        // name.
                        throw new Exception(string.Format("Error Uninstalling Package {0}", wsPackage.Name), ex);
                    }
                }
            }

            _worker.ReportProgress(0, "Installing Components");
            // Library workspaces go under <workspace>\Libraries. Every path built from package
            // data below passes through CombineWithinFolder, which throws if the result leaves its
            // base folder.
            string libWsPath = System.IO.Path.Combine(dfpClientForm.dfws.wsPath, "Libraries");

            // iterate the config info and install each component
            foreach (var component in pkgconfig.Components)
            {
                // Type strings are case-sensitive. Unknown types fall to default and are skipped
                // without error.
                switch (component.Type)
                {
                    case "LibWS":

                        if (component.LibWS == null)
                        {
                            throw new Exception("Not a valid package!", new Exception("LibWS entry missing"));
                        }

                        if (string.IsNullOrEmpty(component.LibWS.File))
                        {
                            throw new Exception("Not a valid package!", new Exception("LibWS File entry missing"));
                        }
                        Chilkat.ZipEntry componentEntry = zip.FirstMatchingEntry(component.LibWS.File);
                        if (componentEntry == null)
                        {
                            throw new Exception("Not a valid package!", new Exception("LibWS component file missing"));
                        }

                        if (string.IsNullOrEmpty(component.LibWS.Folder))
                        {
                            throw new Exception("Not a valid package!", new Exception("LibWS Folder entry missing"));
                        }
                        // For example, Folder "MyLib" gives <workspace>\Libraries\MyLib, while
                        // "..\x" resolves outside Libraries and throws.
                        string extractPath = CombineWithinFolder(libWsPath, component.LibWS.Folder);

                        // extract component zip file to folder
                        _worker.ReportProgress(0, "Installing Library Workspace " + component.LibWS.SWS);
                        try
                        {
                            System.IO.Directory.CreateDirectory(libWsPath);
                            System.IO.Directory.CreateDirectory(extractPath);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Unable to create folder for library workspace!");
                        }

                        // CombineWithinFolder either throws or returns a non-empty path here, so
                        // this check follows the folder creation.
                        if (string.IsNullOrEmpty(extractPath))
                        {
                            throw new Exception("Unable to create folder for library workspace!");
                        }

                        // The LibWS file is itself a nested archive. It is first written into the
                        // target folder, then opened and expanded into that same folder, and
                        // finally deleted.
                        componentEntry.ExtractInto(extractPath);

                        // open the component .zip with Chilkat
                        string tempComponentpath = CombineWithinFolder(extractPath, component.LibWS.File);
                        Chilkat.Zip componentZip;
                        bool unlockSuccess;

                        // Confirms that the entry was written where this code expects it: directly
                        // under extractPath with its stored name.
                        if (!File.Exists(tempComponentpath))
                        {
                            throw new Exception("Unable to find temporary component file!", new Exception(tempComponentpath));
                        }

                        componentZip = new Chilkat.Zip();

                        unlockSuccess = componentZip.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                        if (false == unlockSuccess)
                        {
                            MessageBox.Show("Failed to unlock zip!");
                            // Returning false ends the install. InstallPackage passes the false
                            // on, and DoAsyncInstall logs "Installation Failed".
                            return false;
                        }

                        success = componentZip.OpenZip(tempComponentpath); // Chilkat
                        if (true != success)
                        {
                            throw new Exception("Unable to open component file!", new Exception(componentZip.LastErrorText));
                        }

                        componentZip.Extract(extractPath);
                        componentZip.CloseZip();
                        File.Delete(tempComponentpath);

                        // add library to current workspace
                        _worker.ReportProgress(0, "Adding Library to Workspace");
                        // The library is added with a workspace-relative path,
                        // Libraries\<Folder>\<SWS>. UninstallPackage removes it with the same
                        // string.
                        dfpClientForm.dfws.AddLibrary("Libraries\\" + component.LibWS.Folder + "\\" + component.LibWS.SWS);

                        _worker.ReportProgress(0, "Update DataFlex revision in Library Workspace");
                        try
                        {
                            // Writes the current workspace's DataFlex version into the library's
                            // .sws file. Any failure is swallowed, so it never fails the install.
                            IniFile sws = new IniFile(CombineWithinFolder(extractPath, component.LibWS.SWS));
                            string dfVer = dfpClientForm.dfws.dfVersion;
                            sws.Write("Version",dfVer, "Properties");
                        }
                        catch (Exception)
                        {
                        }

                        break;

                    case "Src":
                        // Source components go into a shared library workspace whose name comes
                        // from settings. A blank setting falls back to "PackageManager".
                        string devLibName = Properties.Settings.Default.PackageManagerLibWsName.Trim();
                        if (string.IsNullOrEmpty(devLibName))
                        {
                            devLibName = "PackageManager";
                        }

                        // If the shared library is not yet registered, a new workspace is created
                        // under Libraries\<name> and added to the current workspace. Otherwise the
                        // existing .sws is opened. In both cases, entries matching Source.fileName
                        // are extracted into that library's AppSrc folder.
                        if (!dfpClientForm.dfws.FindLibrary("Libraries\\" + devLibName + "\\" + devLibName + ".sws"))
                        {
                            try
                            {
                                System.IO.Directory.CreateDirectory(libWsPath);
                            }
                            catch (Exception)
                            {
                                throw new Exception("Unable to create folder for libraries");
                            }

                            DataFlexWorkspace w = DataFlexWorkspace.CreateNewWorkspace(dfpClientForm.dfws.dfVersion,
                                Path.Combine(libWsPath, devLibName), devLibName + ".sws", devLibName);

                            dfpClientForm.dfws.AddLibrary("Libraries\\" + devLibName + "\\" + devLibName + ".sws");
                            string srcPath = w.FullyQualifiedWsPath(w.AppSrcPath);
                            zip.ExtractMatching(srcPath, component.Source.fileName);
                        }
                        else
                        {
                            DataFlexWorkspace w = new DataFlexWorkspace(Path.Combine(libWsPath, devLibName + "\\" + devLibName + ".sws"));
                            string srcPath = w.FullyQualifiedWsPath(w.AppSrcPath);
                            zip.ExtractMatching(srcPath, component.Source.fileName);
                        }

                        break;

                    case "AppHTML":

                        // Files go to the workspace's AppHtml folder, in a subfolder when Folder
                        // is set. AppHTML.fileName is used as the match pattern for
                        // ExtractMatching.
                        string outputPath = dfpClientForm.dfws.FullyQualifiedWsPath(dfpClientForm.dfws.AppHtmlPath);

                        if (!string.IsNullOrEmpty(component.AppHTML.Folder))
                        {
                            outputPath = CombineWithinFolder(outputPath, component.AppHTML.Folder);
                        }

                        zip.ExtractMatching(outputPath, component.AppHTML.fileName);
                        break;

                    case "Bin":
                        if (component.Binaries == null)
                        {
                            throw new Exception("Not a valid package!", new Exception("Binaries entry missing"));
                        }

                        if (string.IsNullOrEmpty(component.Binaries.zipFileName))
                        {
                            throw new Exception("Not a valid package!", new Exception("Binaries Name entry missing"));
                        }

                        // Every failure in this block, including a missing archive entry, is
                        // logged and turned into a false result rather than thrown, so the package
                        // is not recorded.
                        try
                        {
                            Chilkat.ZipEntry binArchive = zip.FirstMatchingEntry(component.Binaries.zipFileName);
                            if (binArchive == null)
                            {
                                throw new Exception("Not a valid package!", new Exception("Binaries component file missing"));
                            }

                            Chilkat.Zip cZip = new Chilkat.Zip();

                            unlockSuccess = cZip.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                            if (false == unlockSuccess)
                            {
                                MessageBox.Show("Failed to unlock zip!");
                                return false;
                            }

                            // extract the binaries archive to a byte array
                            cZip.OpenFromByteData(binArchive.Copy());

                            DataFlexWorkspace wsDest = dfpClientForm.dfws;
                            string binDestination = wsDest.FullyQualifiedWsPath(wsDest.ProgramPath);

                            // Binaries are extracted into the workspace's program folder. A file
                            // that is still missing afterwards is only logged; its registration is
                            // still attempted in the next loop.
                            foreach (var file in component.Binaries.Files)
                            {
                                cZip.ExtractMatching(binDestination, file.fileName);
                                string binTarget = CombineWithinFolder(binDestination, file.fileName);
                                if (!File.Exists(binTarget))
                                {
                                    _worker.ReportProgress(0, "Unable to find installed binary: " + binTarget);
                                }
                            }

                            // register binaries
                            foreach (var file in component.Binaries.Files)
                            {
                                string binPath = CombineWithinFolder(binDestination, file.fileName);
                                switch (file.type)
                                {
                                    case dfPackageInfoComponent_Binary_Type.COM:
                                        
                                        _worker.ReportProgress(0, "Registering COM control");

                                        // Loads the DLL into this process and calls its exported
                                        // DllRegisterServer through the stdcall delegate. The
                                        // module is freed afterwards.
                                        IntPtr hModule = LoadLibrary(binPath);

                                        if (hModule == IntPtr.Zero)
                                        {
                                            _worker.ReportProgress(0, "Registering Binary for COM Load Library failed");
                                        }

                                        IntPtr pfn = GetProcAddress(hModule, "DllRegisterServer");
                                        if (pfn == IntPtr.Zero)
                                        {
                                            _worker.ReportProgress(0, "Unable to get required API from DLL");
                                        }
                                        else
                                        {
                                            DllRegUnRegAPI dllregister = (DllRegUnRegAPI)Marshal.GetDelegateForFunctionPointer(pfn, typeof(DllRegUnRegAPI));
                                            uint intResult = dllregister();
                                            // DllRegisterServer returns an HRESULT, where 0 means
                                            // success. A failure code is printed as an unsigned
                                            // decimal; for example, 0x80004005 is shown as
                                            // 2147500037.
                                            if (intResult == 0)
                                            {
                                                _worker.ReportProgress(0, "Registration Successful.");
                                            }
                                            else
                                            {
                                                _worker.ReportProgress(0, "Error during registration: " + intResult.ToString());
                                            }
                                        }

                                        FreeLibrary(hModule);

                                        break;

                                    case dfPackageInfoComponent_Binary_Type.dotnet:
                                        _worker.ReportProgress(0, "Registering Binary for COM Interop");
                                        var assembly = System.Reflection.Assembly.LoadFrom(binPath);
                                    
                                        var reg = new RegistrationServices();
                                        // SetCodeBase records the assembly's file location in the
                                        // registration.
                                        if (reg.RegisterAssembly(assembly, AssemblyRegistrationFlags.SetCodeBase))
                                        {
                                            _worker.ReportProgress(0, "Registration Successful.");
                                        }
                                        else
                                        {
                                            _worker.ReportProgress(0, "Error during registration");
                                        }
                                        assembly = null;
                                        break;

                                    // SharedLogic binaries are only copied, not registered.
                                    case dfPackageInfoComponent_Binary_Type.SharedLogic:
                                        break;

                                    default:
                                        break;
                                }
                            }


                        }
                        catch (Exception ex)
                        {
                            _worker.ReportProgress(0, "Error Installing Binaries: " + ex.Message);
                            return false;
                        }

                        break;
                    default:
                        break;
                }
            }

            // success - now add package to WS package list
            WorkspacePackage newpkg = new WorkspacePackage()
            {
                Name = pkgconfig.Name,
                PackageId = pkgconfig.PackageId,
                PackageVersionId = pkgconfig.Id,
                Status = WorkspacePackageStatus.Installed,
                Version = pkgconfig.Version
            };
            // The repository address is stored even when the package came through the local-file
            // path.
            newpkg.SourceRepository.Address = dfpClientForm.currentRepositoryAddress;
            _worker.ReportProgress(0, "Adding Package to Workspace ");
            dfpClientForm.dfws.AddPackage(newpkg,true);

            // add package.json to the package installed-dev folder
            string baseFolder = Path.Combine(dfpClientForm.dfws.WorkspaceHomePath(), "packages");
            try
            {
                string installedFolder = Path.Combine(baseFolder, "Installed");
                System.IO.Directory.CreateDirectory(installedFolder);

                // Saved as packages\Installed\<package Id> with no extension. Because
                // PackageVersionId above is the same Id, UninstallPackage can find this file
                // later.
                File.WriteAllText(Path.Combine(installedFolder, pkgconfig.Id.ToString()), pkgJSON);
            }
            catch (Exception e2)
            {
                // By this point the package has already been added to the workspace.
                // InstallPackage logs this exception and returns false.
                throw new Exception("Error writing package.json file!", new Exception(e2.Message));
            }
            return true;
        }

        /// <summary>
        /// Relies on the package.json that InstallPackageFromZip saved under packages\Installed. A
        /// missing or unparsable file throws "Unable to uninstall package" before anything is
        /// removed. Only LibWS and AppHTML components are removed; all other types are left in
        /// place. The package entry is then removed from the workspace.
        /// </summary>
        public bool UninstallPackage(WorkspacePackage pkg)
        {
            _worker.ReportProgress(0, "Uninstalling Old Package");

            dfPackageInfo pinfo;

            try
            {
                string pdir = Path.Combine(Path.Combine(dfpClientForm.dfws.WorkspaceHomePath(), "packages"), "Installed");
                string pkgInfoPath = Path.Combine(pdir, pkg.PackageVersionId.ToString());

                if (!File.Exists(pkgInfoPath))
                {
                    _worker.ReportProgress(0, string.Format("Uninstall - Package File does not exist: {0}", pkgInfoPath));
                    throw new Exception(string.Format("Uninstall - Package File does not exist: {0}", pkgInfoPath));
                }

                var pkgJSON = File.ReadAllText(pkgInfoPath);
                try
                {
                    pinfo = JsonConvert.DeserializeObject<dfPackageInfo>(pkgJSON);
                }
                catch (Exception)
                {
                    throw new Exception("Not a valid package!", new Exception("unable to parse package.json"));
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to uninstall package", e);
            }

            // iterate the config info and uninstall each component
            foreach (var component in pinfo.Components)
            {
                switch (component.Type)
                {
                    case "LibWS":
                        
                        string wsCurrentPath = dfpClientForm.dfws.wsPath;
                        string libWsPath = Path.Combine(wsCurrentPath, "Libraries");
                        string outputPath = CombineWithinFolder(libWsPath, component.LibWS.Folder);

                        // remove lib folder
                        string backupFolder = Path.Combine(libWsPath, "Backup");
                        // A missing library folder is not an error; the library reference is still
                        // removed below.
                        if (Directory.Exists(outputPath))
                        {
                            try
                            {
                                _worker.ReportProgress(0, "Removing old library folder [" + outputPath + "]");

                                if (Properties.Settings.Default.LibWSMoveToDeleted)
                                {
                                    System.IO.Directory.CreateDirectory(backupFolder);
                                    if (!Directory.Exists(backupFolder))
                                    {
                                        throw new Exception("Unable to create backup folder [" + backupFolder + "]");
                                    }
                                    // With LibWSMoveToDeleted enabled, the folder is moved to
                                    // Libraries\Backup\<Folder>_yyyy-MM-dd-HH-mm-ss instead of
                                    // being deleted, so a repeated uninstall of the same folder
                                    // gets a distinct name.
                                    string libFolder = Path.Combine(backupFolder, component.LibWS.Folder + "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss"));
                                    Directory.Move(outputPath, libFolder);
                                }
                                else
                                {
                                    // Files are deleted first, then each subfolder recursively,
                                    // then the now-empty folder itself.
                                    DirectoryInfo di = new DirectoryInfo(outputPath);

                                    foreach (FileInfo file in di.GetFiles())
                                    {
                                        file.Delete();
                                    }
                                    foreach (DirectoryInfo subDirectory in di.GetDirectories())
                                    {
                                        subDirectory.Delete(true);
                                    }
                                    Directory.Delete(outputPath);
                                }
                            }
                            catch (Exception e1)
                            {
                                _worker.ReportProgress(0, "Error deleting Library Folder - " + e1.Message);
                                throw;
                            }
                        }
                        _worker.ReportProgress(0, "Remove Library from workspace");
                        // Must match the string passed to AddLibrary during install, or the
                        // reference is not found.
                        dfpClientForm.dfws.RemoveLibrary("Libraries\\" + component.LibWS.Folder + "\\" + component.LibWS.SWS);
                        break;

                    case "AppHTML":
                        string htmlOut = dfpClientForm.dfws.FullyQualifiedWsPath(dfpClientForm.dfws.AppHtmlPath);

                        if (!string.IsNullOrEmpty(component.AppHTML.Folder))
                        {
                            htmlOut = CombineWithinFolder(htmlOut, component.AppHTML.Folder);
                        }

                        // Removes only the single file named by AppHTML.fileName in the resolved
                        // folder. A file that is already gone is skipped silently.
                        var htmlFilePath = CombineWithinFolder(htmlOut, component.AppHTML.fileName);
                        _worker.ReportProgress(0, "Deleting AppHTML component [" + component.AppHTML.fileName + "]");
                        if (File.Exists(htmlFilePath))
                        {
                            File.Delete(htmlFilePath);
                        }

                        break;

                    case "DLL":
                        break;

                    default:
                        break;
                }
            }

            // success - now remove package from WS package list
            _worker.ReportProgress(0, "Remove Package from workspace");
            // Removes the entry by the version Id of the installed package being replaced.
            dfpClientForm.dfws.RemovePackage(pkg.PackageVersionId,true); 

            return true;
        }

        /// <summary>
        /// Starting the worker here ties the install to the dialog being shown. RunInstall's
        /// ShowDialog is what triggers it.
        /// </summary>
        private void InstallPackageForm_Load(object sender, EventArgs e)
        {
            StartWorkerForInstall();
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            // Closing the form ends ShowDialog, so RunInstall resumes and returns its result.
            Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the unnormalised combined path, but only after checking that its full path
        /// starts with the base folder plus a separator, ignoring case. For example, base
        /// C:\ws\Libraries with "MyLib" passes, while "..\x" or a rooted path elsewhere throws. An
        /// empty relativePath also throws, because C:\ws\Libraries does not start with
        /// C:\ws\Libraries\. A null base resolves against the current directory.
        /// </summary>
        private static string CombineWithinFolder(string baseFolder, string relativePath)
        {
            string combined = Path.Combine(baseFolder ?? string.Empty, relativePath);
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("Not a valid package!", new Exception("path outside target folder: " + relativePath));
            }
            return combined;
        }

        /// <summary>
        /// Kernel32 imports used for COM self-registration. Names are marshalled as ANSI strings.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string strLibraryName);
        [DllImport("Kernel32.dll")]
        private static extern int FreeLibrary(IntPtr hModule);
        [DllImport("Kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        /// <summary>
        /// Matches the DllRegisterServer export: no arguments, stdcall, returning an HRESULT as
        /// uint.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate uint DllRegUnRegAPI();

    }
}
