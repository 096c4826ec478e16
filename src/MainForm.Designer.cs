namespace GALNOREL.ClientData
{
    partial class MainForm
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
            this.accountsControl = new GALNOREL.ClientData.Controls.AccountsControl();
            this.buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.addButton = new System.Windows.Forms.Button();
            this.syncButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.resultsTextBox = new System.Windows.Forms.TextBox();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // accountsControl
            // 
            this.accountsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.accountsControl.Location = new System.Drawing.Point(0, 0);
            this.accountsControl.Name = "accountsControl";
            this.accountsControl.Size = new System.Drawing.Size(842, 400);
            this.accountsControl.TabIndex = 0;
            // 
            // buttonPanel
            // 
            this.buttonPanel.AutoSize = true;
            this.buttonPanel.Controls.Add(this.addButton);
            this.buttonPanel.Controls.Add(this.syncButton);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.TabIndex = 1;
            // 
            // addButton
            // 
            this.addButton.AutoSize = true;
            this.addButton.Name = "addButton";
            this.addButton.TabIndex = 0;
            this.addButton.Text = "Add account";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // syncButton
            // 
            this.syncButton.AutoSize = true;
            this.syncButton.Name = "syncButton";
            this.syncButton.TabIndex = 1;
            this.syncButton.Text = "Sync";
            this.syncButton.Click += new System.EventHandler(this.syncButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AutoSize = true;
            this.cancelButton.Enabled = false;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // resultsTextBox
            // 
            this.resultsTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.resultsTextBox.Multiline = true;
            this.resultsTextBox.Name = "resultsTextBox";
            this.resultsTextBox.ReadOnly = true;
            this.resultsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.resultsTextBox.Size = new System.Drawing.Size(842, 150);
            this.resultsTextBox.TabIndex = 2;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(842, 600);
            this.Controls.Add(this.accountsControl);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.resultsTextBox);
            this.Name = "MainForm";
            this.Text = "GALNOREL Client Data";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private GALNOREL.ClientData.Controls.AccountsControl accountsControl;
        private System.Windows.Forms.FlowLayoutPanel buttonPanel;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button syncButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox resultsTextBox;
    }
}
