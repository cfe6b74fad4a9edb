/*
 * Shows a file or address in an embedded browser, given at construction and loaded at once. The
 * browser's context menu, shortcuts and drag-and-drop are disabled, and script errors are
 * suppressed.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
	internal class AuthHelpViewerDialog : Form
	{
		private string filePath;

		public AuthHelpViewerDialog(string initFilePath)
		{
			InitializeComponent();
			// The path must be stored before LoadContent, which navigates to it.
			filePath = initFilePath;
			LoadContent();
		}

		private void LoadContent()
		{
			web.Navigate(filePath);
		}

		#region Windows Form Designer generated code

		private IContainer components;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.WebBrowser web;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AuthHelpViewerDialog));
			this.closeButton = new System.Windows.Forms.Button();
			this.web = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// closeButton
			//
			resources.ApplyResources(this.closeButton, "closeButton");
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Name = "closeButton";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// web
			//
			this.web.AllowWebBrowserDrop = false;
			resources.ApplyResources(this.web, "web");
			this.web.CausesValidation = false;
			this.web.IsWebBrowserContextMenuEnabled = false;
			this.web.Name = "web";
			this.web.ScriptErrorsSuppressed = true;
			this.web.WebBrowserShortcutsEnabled = false;
			// 
			// AuthHelpViewerDialog
			//
			this.AcceptButton = closeButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = closeButton;
			this.CausesValidation = false;
			this.Controls.Add(this.web);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MinimizeBox = false;
			this.Name = "AuthHelpViewerDialog";
			this.ShowIcon = false;
			this.ResumeLayout(false);

		}

		#endregion
	}
}
