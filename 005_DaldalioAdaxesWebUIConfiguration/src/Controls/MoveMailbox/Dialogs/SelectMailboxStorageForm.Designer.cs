using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.Dialogs
{
	partial class SelectMailboxStorageForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private Panel topPanel;

		private Panel bottomPanel;

		private Button cancelButton;

		private Button okButton;

		private Panel centerPanel;

		private MailboxDbsControl mailboxDbs;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectMailboxStorageForm));
			this.topPanel = new System.Windows.Forms.Panel();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.centerPanel = new System.Windows.Forms.Panel();
			this.mailboxDbs = new Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages.MailboxDbsControl();
			this.bottomPanel.SuspendLayout();
			this.centerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// topPanel
			// 
			resources.ApplyResources(this.topPanel, "topPanel");
			this.topPanel.Name = "topPanel";
			// 
			// bottomPanel
			// 
			this.bottomPanel.Controls.Add(this.cancelButton);
			this.bottomPanel.Controls.Add(this.okButton);
			resources.ApplyResources(this.bottomPanel, "bottomPanel");
			this.bottomPanel.Name = "bottomPanel";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// centerPanel
			//
			this.centerPanel.Controls.Add(this.mailboxDbs);
			resources.ApplyResources(this.centerPanel, "centerPanel");
			this.centerPanel.Name = "centerPanel";
			// 
			// mailboxDbs
			// 
			resources.ApplyResources(this.mailboxDbs, "mailboxDbs");
			this.mailboxDbs.Name = "mailboxDbs";
			// 
			// SelectMailboxStorageForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.centerPanel);
			this.Controls.Add(this.bottomPanel);
			this.Controls.Add(this.topPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "SelectMailboxStorageForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectMailboxStorageForm_FormClosing);
			this.bottomPanel.ResumeLayout(false);
			this.centerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
