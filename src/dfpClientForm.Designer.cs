namespace dfPackageClient
{
    partial class dfpClientForm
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
            this.workspaceLabel = new System.Windows.Forms.Label();
            this.workspaceTxt = new System.Windows.Forms.TextBox();
            this.repositoryLabel = new System.Windows.Forms.Label();
            this.repositoryTxt = new System.Windows.Forms.TextBox();
            this.packageLabel = new System.Windows.Forms.Label();
            this.packageTxt = new System.Windows.Forms.TextBox();
            this.installBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // workspaceLabel
            // 
            this.workspaceLabel.AutoSize = true;
            this.workspaceLabel.Location = new System.Drawing.Point(12, 15);
            this.workspaceLabel.Name = "workspaceLabel";
            this.workspaceLabel.Text = "Workspace (.sws)";
            // 
            // workspaceTxt
            // 
            this.workspaceTxt.Location = new System.Drawing.Point(130, 12);
            this.workspaceTxt.Name = "workspaceTxt";
            this.workspaceTxt.Size = new System.Drawing.Size(441, 20);
            this.workspaceTxt.TabIndex = 1;
            // 
            // repositoryLabel
            // 
            this.repositoryLabel.AutoSize = true;
            this.repositoryLabel.Location = new System.Drawing.Point(12, 41);
            this.repositoryLabel.Name = "repositoryLabel";
            this.repositoryLabel.Text = "Repository";
            // 
            // repositoryTxt
            // 
            this.repositoryTxt.Location = new System.Drawing.Point(130, 38);
            this.repositoryTxt.Name = "repositoryTxt";
            this.repositoryTxt.Size = new System.Drawing.Size(441, 20);
            this.repositoryTxt.TabIndex = 2;
            // 
            // packageLabel
            // 
            this.packageLabel.AutoSize = true;
            this.packageLabel.Location = new System.Drawing.Point(12, 67);
            this.packageLabel.Name = "packageLabel";
            this.packageLabel.Text = "Package";
            // 
            // packageTxt
            // 
            this.packageTxt.Location = new System.Drawing.Point(130, 64);
            this.packageTxt.Name = "packageTxt";
            this.packageTxt.Size = new System.Drawing.Size(441, 20);
            this.packageTxt.TabIndex = 3;
            // 
            // installBtn
            // 
            this.installBtn.Location = new System.Drawing.Point(484, 96);
            this.installBtn.Name = "installBtn";
            this.installBtn.Size = new System.Drawing.Size(87, 23);
            this.installBtn.TabIndex = 4;
            this.installBtn.Text = "Install";
            this.installBtn.UseVisualStyleBackColor = true;
            this.installBtn.Click += new System.EventHandler(this.installBtn_Click);
            // 
            // dfpClientForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 131);
            this.Controls.Add(this.workspaceLabel);
            this.Controls.Add(this.workspaceTxt);
            this.Controls.Add(this.repositoryLabel);
            this.Controls.Add(this.repositoryTxt);
            this.Controls.Add(this.packageLabel);
            this.Controls.Add(this.packageTxt);
            this.Controls.Add(this.installBtn);
            this.Name = "dfpClientForm";
            this.Text = "dfPackageClient";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label workspaceLabel;
        private System.Windows.Forms.TextBox workspaceTxt;
        private System.Windows.Forms.Label repositoryLabel;
        private System.Windows.Forms.TextBox repositoryTxt;
        private System.Windows.Forms.Label packageLabel;
        private System.Windows.Forms.TextBox packageTxt;
        private System.Windows.Forms.Button installBtn;
    }
}
