/*
 * Installs one package when Install is clicked. It opens the workspace named in the first field,
 * builds a dfPackageVersion from the other two fields, passes it to InstallPackageForm and reports
 * the outcome in a message box. The opened workspace and the repository address are kept in static
 * fields, so other code, the tests included, reads them without the form; they stay set between
 * clicks.
 */
using DataFlex;
using ModelClasses;
using System;
using System.IO;
using System.Windows.Forms;

namespace dfPackageClient
{
    public partial class dfpClientForm : Form
    {
        public static DataFlexWorkspace dfws;
        public static string currentRepositoryAddress;

        public dfpClientForm()
        {
            InitializeComponent();
        }

        private void installBtn_Click(object sender, EventArgs e)
        {
            string openError = null;
            InstallProgress prg = InstallProgress.ShowProgressDialog("Opening Workspace");
            try
            {
                dfws = new DataFlexWorkspace(workspaceTxt.Text);
            }
            catch (Exception ex)
            {
                openError = ex.Message;
            }
            // The progress dialog is closed on both paths, before any message box opens.
            prg.Close();

            if (openError != null)
            {
                // A failed open leaves dfws as it was, holding the last workspace that opened.
                myOkBox.ShowMessageModal(this, "Unable to open workspace: " + openError);
                return;
            }

            currentRepositoryAddress = repositoryTxt.Text;
            dfPackageVersion pv = new dfPackageVersion();
            pv.Package = new dfPackage() { Name = packageTxt.Text };
            if (currentRepositoryAddress.ToUpper().StartsWith("HTTP://") || currentRepositoryAddress.ToUpper().StartsWith("HTTPS://"))
            {
                // in an http repository the package is its version id
                Guid versionId;
                // Text that is not a Guid leaves versionId at Guid.Empty, which is then used as
                // the id.
                Guid.TryParse(packageTxt.Text, out versionId);
                pv.Id = versionId;
                pv.packageFileName = versionId.ToString() + ".zip";
            }
            else
            {
                // For a folder repository, the package field is the zip's file name, joined to the
                // folder.
                pv.LocalFilePath = Path.Combine(currentRepositoryAddress, packageTxt.Text);
                pv.packageFileName = packageTxt.Text;
            }

            if (InstallPackageForm.RequestInstallPackage(pv).RunInstall())
            {
                myOkBox.ShowMessageModal(this, "Package installed");
            }
            else
            {
                myOkBox.ShowMessageModal(this, "Package not installed");
            }
        }
    }
}
