/*
 * An "Info" box that shows a message modally, centred over the parent form, and disposes itself
 * once it is closed.
 */
using System;
using System.Windows.Forms;

namespace dfPackageClient
{
    public partial class myOkBox : Form
    {
        public myOkBox()
        {
            InitializeComponent();
        }

        public static void ShowMessageModal(Form parent, string message)
        {
            myOkBox ok = new myOkBox();
            ok.StartPosition = FormStartPosition.Manual;
            // The box is centred on the parent. For example, a parent at X 100 and 600 wide with a
            // 300-wide box gives X = 100 + 300 − 150 = 250.
            ok.Location = new System.Drawing.Point((parent.Location.X + (parent.Width / 2)) - (ok.Width / 2),
                                                   (parent.Location.Y + (parent.Height / 2)) - (ok.Height / 2));
            ok.msgLabel.Text = message;
            ok.ShowDialog();
            ok.Dispose();
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
