namespace dfPackageClient
{
    partial class InstallProgress
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.progressMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressMessage
            // 
            this.progressMessage.AutoSize = true;
            this.progressMessage.Location = new System.Drawing.Point(57, 54);
            this.progressMessage.Name = "progressMessage";
            this.progressMessage.Size = new System.Drawing.Size(35, 13);
            this.progressMessage.TabIndex = 0;
            this.progressMessage.Text = "label1";
            // 
            // InstallProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 146);
            this.Controls.Add(this.progressMessage);
            this.Name = "InstallProgress";
            this.Text = "InstallProgress";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label progressMessage;
    }
}
