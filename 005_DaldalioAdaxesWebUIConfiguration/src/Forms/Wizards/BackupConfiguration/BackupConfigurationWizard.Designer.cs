using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.BackupConfiguration
{
	partial class BackupConfigurationWizard
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		private System.ComponentModel.ComponentResourceManager resources;
		private FileNamePage fileNamePage;
		private InterfaceTypesPage interfaceTypesPage;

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
		/// Required method for Design support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupConfigurationWizard));
			this.fileNamePage = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.BackupConfiguration.FileNamePage(this);
			this.interfaceTypesPage = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.BackupConfiguration.InterfaceTypesPage(this);
			// 
			// backupConfigurationWizard
			// 
			this.Name = "BackupConfigurationWizard";
			this.Load += new System.EventHandler(this.backupConfigurationWizard_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.backupConfigurationWizard_Closing);
		}
		#endregion
	}
}
