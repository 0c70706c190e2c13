/*
 * A small modeless window that shows one line of status text and can be updated by the caller
 * after it is shown.
 */
using System.Windows.Forms;

namespace dfPackageClient
{
    public partial class InstallProgress : Form
    {
        public void UpdateProgressMessage(string msg)
        {
            progressMessage.Text = msg;
        }

        /// <summary>
        /// Show returns immediately, so the caller keeps the instance to update the message and
        /// later close it.
        /// </summary>
        public static InstallProgress ShowProgressDialog(string msg)
        {
            InstallProgress prg = new InstallProgress();
            prg.UpdateProgressMessage(msg);
            prg.Show();

            return prg;
        }

        public InstallProgress()
        {
            InitializeComponent();
        }
    }
}
