/*
 * A backup wizard that collects a target file name and a set of Web interface configuration types,
 * then writes the backup when it closes with OK. Its two pages, the file name page and then the
 * interface types page, share state through the IBackupConfigurationWizard properties. Initialize
 * preselects every known configuration type and the most recently used file name, and falls back
 * to the default name when there is none.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.BackupConfiguration
{
	internal partial class BackupConfigurationWizard : WizardBase, IBackupConfigurationWizard
	{
		private const string defaultBackupFileName = "Backup.Adaxes.WebUI.webuicfg";

		private string fileName;
		private HashSet<string> interfaceTypes;

		public BackupConfigurationWizard() : base(new System.Drawing.Size(493, 362), false)
		{
			// The set is created before InitializeComponent, which builds the pages with this
			// wizard passed to them.
			this.interfaceTypes = new HashSet<string>();

			InitializeComponent();
			Initialize();
		}

		private void backupConfigurationWizard_Load(object sender, EventArgs e)
		{
			AddWizardPages();
		}

		private void backupConfigurationWizard_Closing(object sender, CancelEventArgs e)
		{
			// If closing has already been cancelled, no backup is attempted.
			if (e.Cancel)
			{
				return;
			}
			
			if (this.DialogResult == DialogResult.OK)
			{
				using (new WaitCursor())
				{
					if (!WebInterfaceConfigurationManager.Instance.BackupConfigurations(this.interfaceTypes, this.fileName))
					{
						// A failed backup cancels the close, so the wizard stays open with the
						// same choices.
						e.Cancel = true;
						return;
					}
				}

				// The file name is remembered only after a successful backup.
				BackupFileNameHelper.SetRecentBackupFileName(this.fileName);
				MessageBox.Show(
					this.resources.GetString("configurationBackupedMessage"), this.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions
				);
			}
		}

		private void Initialize()
		{
			foreach (WebInterfaceConfiguration config in WebInterfaceConfigurationManager.Instance.Configurations)
			{
				this.interfaceTypes.Add(config.ConfigurationType);
			}

			this.fileName = BackupFileNameHelper.GetRecentBackupFileName(defaultBackupFileName);
		}

		private void AddWizardPages()
		{
			this.AddWizardPage(this.fileNamePage);
			this.AddWizardPage(this.interfaceTypesPage);
		}

		public override string Caption
		{
			get { return this.resources.GetString("caption.Text"); }
		}

		/// <summary>
		/// Paging is fixed: the file name page leads to the interface types page. All other cases
		/// are left to the base class.
		/// </summary>
		public override Type GetNextPageType()
		{
			if (this.CurrentPage is FileNamePage)
			{
				return typeof(InterfaceTypesPage);
			}
			return base.GetNextPageType();
		}

		public override Type GetPreviousPageType()
		{
			if (this.CurrentPage is InterfaceTypesPage)
			{
				return typeof(FileNamePage);
			}
			return base.GetPreviousPageType();
		}

		#region IBackupConfigurationWizard members
		public string FileName
		{
			get { return this.fileName; }
			set { this.fileName = value; }
		}

		/// <summary>
		/// Returns the live set, so the pages edit the wizard's selection directly. There is no
		/// setter.
		/// </summary>
		public HashSet<string> InterfaceTypes
		{
			get { return this.interfaceTypes; }
		}
		#endregion
	}
}
