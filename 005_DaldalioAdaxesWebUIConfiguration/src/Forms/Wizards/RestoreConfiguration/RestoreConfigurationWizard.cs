/*
 * Runs the two-page wizard that restores web interface configurations from a backup and holds the
 * state both pages share: file name, file type, configuration type and the Map of configuration
 * types found in a zip backup. The file-name page fills this state and the interface-types page
 * follows it. The actual restore runs in the Closing handler, and only when the dialog closes with
 * OK. For a zip backup, the checked map items are restored through a progress dialog after the
 * backup and the sample archive are unpacked into temporary folders; a single configuration file
 * is restored directly.
 */
using ConfigurationManager = Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using System.IO;
using Microsoft.Web.Administration;
using System.Xml;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.Globalization;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using ICSharpCode.SharpZipLib.Zip;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
	internal class RestoreConfigurationWizard : WizardBase, IRestoreConfigurationWizard
	{
		/// <summary>
		/// Starts as the most recently used restore file name (see Initialize) and is saved back as
		/// the recent backup file name after a successful restore.
		/// </summary>
		private string fileName;
		private BackupFileType fileType;
		private string defaultConfigurationType;
		private string configurationType;

		private System.ComponentModel.ComponentResourceManager resources;

		private System.ComponentModel.IContainer components;
		private FileNamePage fileNamePage;
		private InterfaceTypesPage interfaceTypesPage;

		private static readonly StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;

		public RestoreConfigurationWizard() : base(new System.Drawing.Size (493, 362), false)
		{
			// Created before InitializeComponent builds the pages, so Map is not null when
			// FileNamePage later checks its Count.
			Map = new List<ConfigurationTypeMapItem>();

			InitializeComponent();
			Initialize();
		}

		private void restoreConfigurationWizard_Load (object sender, EventArgs e)
		{
			AddWizardPages();
		}

		/// <summary>
		/// The restore runs as part of closing. Setting e.Cancel to true keeps the wizard open
		/// after a failed restore. A close that is already cancelled, or has any result other than
		/// OK, skips the restore entirely.
		/// </summary>
		private void restoreConfigurationWizard_Closing (object sender, CancelEventArgs e)
		{
			if (e.Cancel)
			{
				return;
			}

			if (DialogResult != DialogResult.OK)
			{
				return;
			}

			using (new WaitCursor ())
			{
				if (FileType == BackupFileType.ZipBackupFile)
				{
					// Only items the user checked are passed to the restore.
					var checkedMap = ConfigurationTypeMapItem.Clone (Map.Where (i => i.Checked));
					if (Restore (checkedMap, fileName))
					{
						e.Cancel = false;
					}
					else
					{
						e.Cancel = true;
						return;
					}
				}
				else
				{
					// A plain configuration file is restored into configurationType; a false
					// result keeps the wizard open and shows no success message.
					if (!ConfigurationManager.Restore.RestoreConfiguration (
							WebInterfaceConfigurationManager.Instance,
							configurationType,
							fileName,
							RunMode.Gui))
					{
						e.Cancel = true;
						return;
					}

					MessageBox.Show (resources.GetString("configurationRestoredMessage"), Text, 
						MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
				}
			}

			// Reached only after a successful restore, because every cancel or failure path above
			// returns first.
			BackupFileNameHelper.SetRecentBackupFileName(fileName);
		}

		/// <summary>
		/// Unpacks the backup and the sample archive into two new temporary folders, runs the
		/// autologon and delegation check, then shows the progress dialog; returns true only when
		/// that dialog returns OK. Any exception is logged and yields false. The finally block
		/// deletes both folders on every path, including the early return from the delegation
		/// check.
		/// </summary>
		bool Restore (List<ConfigurationTypeMapItem> map, string backupFilePath)
		{
			// Start as empty so the finally block has a value to pass to SafeDelete even when
			// creating the first folder throws.
			var unzippedFolder = String.Empty;
			var sampleFolder = String.Empty;

			try
			{
				unzippedFolder = ConfigurationManager.FileOperations.CreateTmpDirectory ();
				sampleFolder = ConfigurationManager.FileOperations.CreateTmpDirectory ();

				BackupFileHelper.Dearchive(backupFilePath, unzippedFolder);
				ConfigurationManager.FileOperations.Dearchive (ConfigurationManager.Restore.SampleConfigZipPath, sampleFolder);

				var ctx = new RestoreProgressDialog.RestoreContext()
				{
					Map = ConfigurationTypeMapItem.Clone (map),
					BackupFolderPath = unzippedFolder,
					SampleFolderPath = sampleFolder
				};

				if (!CheckWinAuthAndTrustFlag (ctx))
					return false;

				using (var progressDlg = new ProgressDialog ())
				{
					var result = progressDlg.ShowDialog (this, ctx);

					if (result != DialogResult.OK)
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				ConfiguratorLogger.Log (MessageType.Error, ex);
			}
			finally
			{
				ConfigurationManager.FileOperations.SafeDelete (unzippedFolder);
				ConfigurationManager.FileOperations.SafeDelete (sampleFolder);
			}
			return false;
		}

		bool CheckWinAuthAndTrustFlag (RestoreContext context)
		{
			// Web.config files are found at any depth. The folder directly containing each one
			// names its configuration type; for example, ...\Unzipped\Portal\Web.config gives
			// "Portal".
			var webConfigFiles = System.IO.Directory.GetFiles (context.BackupFolderPath, "Web.config", SearchOption.AllDirectories);

			var winAuthTypes = new List<string>();
			foreach (var webConfigFile in webConfigFiles)
			{
				try
				{
					var configType = Path.GetDirectoryName (webConfigFile);
					if (String.IsNullOrEmpty (configType))
						continue;

					// Trimming separators keeps GetFileName from returning an empty name when the
					// directory path ends with a separator.
					configType = Path.GetFileName (configType.Trim (new [] { Path.DirectorySeparatorChar }));

					if (String.IsNullOrEmpty (configType))
						continue;

					var isChecked = context.Map.Where (i => i.Checked).Any (i => stringComparer.Equals (i.SrcId, configType));		// map returns only checked items
					if (!isChecked)
						continue;

					var webConfigXml = new XmlDocument ();
					webConfigXml.Load (webConfigFile);

					// /configuration/daldalio.adaxes/web.ui/autologon
					var autoLoginXpath = String.Format (CultureInfo.InvariantCulture, "/configuration/{0}/{1}",
					                                    "daldalio.adaxes/web.ui",
					                                    "autologon");

					var autoLoginNode = webConfigXml.SelectSingleNode (autoLoginXpath);
					if (autoLoginNode == null) continue;

					// A missing enabled attribute makes this line throw; the empty catch below
					// then skips that file, just as it does for XML that fails to load.
					var enabledAttr = autoLoginNode.Attributes ["enabled"].Value;

					bool autoLoginEnabled;
					// Values Boolean.TryParse rejects are treated as disabled, so they never add
					// the type.
					if (Boolean.TryParse (enabledAttr, out autoLoginEnabled))
					{
						if (autoLoginEnabled)
						{
							// Keeps each configuration type once, so it appears only once in the
							// warning list.
							if (winAuthTypes.Contains (configType, stringComparer))
								continue;
							winAuthTypes.Add (configType);
						}
					}
				}
				catch { }
			}

			// No checked configuration has autologon enabled, so the delegation setting does not
			// matter.
			if (winAuthTypes.Count < 1)
				return true;

			var isTrusted = AuthSettingIISHelper.GetTrustedForDelegation ();
			if (isTrusted)
				return true;

			// Yes tries to set trusted-for-delegation, No continues without it after a further
			// warning, and Cancel aborts the restore.
			var restInGuiQ = MessageBox.Show (Resources.Strings.RestoreInGuiWarningNotSetTrustDelegationForThisComputer,
			                                  Resources.Strings.ApplicationTitle,
			                                  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);

			if (DialogResult.Cancel == restInGuiQ)
				return false;

			if (DialogResult.No == restInGuiQ)
			{
				return ShowAutoLogonWillNotRestore (winAuthTypes, String.Empty, context);
			}

			try
			{
				AuthSettingIISHelper.TrySetTrustedForDelegation ();
				return true;
			}
			catch (Exception ex)
			{
				// Setting delegation failed, so its error text is shown ahead of the list of
				// configurations whose autologon will not be restored.
				return ShowAutoLogonWillNotRestore (winAuthTypes, ex.Message, context);
			}
		}

		/// <summary>
		/// Warns which configurations will not get autologon back. Returns true only when the user
		/// presses OK, which lets the restore continue; an empty list returns false with no prompt.
		/// One type uses the single-item template, while several are listed as indented "    -
		/// title" lines inside the multi-item template.
		/// </summary>
		bool ShowAutoLogonWillNotRestore (List<string> winAuthConfigTypes, string error, RestoreContext context)
		{
			// A non-empty error gets a trailing line break so the template text starts on its own
			// line; a null error becomes an empty string.
			if (!String.IsNullOrEmpty (error))
				error += Environment.NewLine;
			else
				error = "";

			string message;
			if (winAuthConfigTypes.Count == 1)
				message = String.Format (CultureInfo.InvariantCulture,
					Resources.Strings.WarningDisabledAutologonWithoutTrustedDelegationOptionSingleText, error,
				                        WebInterfaceConfiguration.GetConfigurationTitle(winAuthConfigTypes [0], context.GetUniqConfigTypes ())
				);
			else if (winAuthConfigTypes.Count > 1)
			{
				message = "";
				foreach (var winAuthConfigType in winAuthConfigTypes)
				{
					message += Environment.NewLine + String.Format (CultureInfo.InvariantCulture, "    - "+
						WebInterfaceConfiguration.GetConfigurationTitle (winAuthConfigType, context.GetUniqConfigTypes ()));
				}
				message = String.Format (CultureInfo.InvariantCulture,
					Resources.Strings.WarningDisabledAutologonWithoutTrustedDelegationOptionMultiText, error, message);
			}
			else
				return false;

			var noIsOK = MessageBox.Show (this, message, Text, MessageBoxButtons.OKCancel,
			                              MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);
			return noIsOK == DialogResult.OK;
		}

		private void Initialize ()
		{
			fileName = BackupFileNameHelper.RecentRestoreFileName;
		}

		private void AddWizardPages ()
		{
			// The order of these calls sets the page order: file name first, then interface types.
			AddWizardPage (fileNamePage);
			AddWizardPage (interfaceTypesPage);
		}

		public override string Caption
		{
			get { return Strings.RestoreWebInterfaceWizardCaption; }
		}

		/// <summary>
		/// There are only two pages: FileNamePage leads to InterfaceTypesPage and back, and any
		/// other page defers to the base class.
		/// </summary>
		public override Type GetNextPageType()
		{
			if (CurrentPage is FileNamePage)
				return typeof (InterfaceTypesPage);

			return base.GetNextPageType ();
		}

		public override Type GetPreviousPageType()
		{
			if (CurrentPage is InterfaceTypesPage)
				return typeof (FileNamePage);

			return base.GetPreviousPageType();
		}

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public BackupFileType FileType
		{
			get { return fileType; }
			set { fileType = value; }
		}

		public string DefaultConfigurationType
		{
			get { return defaultConfigurationType; }
			set { defaultConfigurationType = value; }
		}

		public string ConfigurationType
		{
			get { return configurationType; }
			set { configurationType = value; }
		}

		public List<ConfigurationTypeMapItem> Map
		{
			get; set;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.resources  = new System.ComponentModel.ComponentResourceManager (typeof (RestoreConfigurationWizard));

			this.fileNamePage = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.FileNamePage(this);
			this.interfaceTypesPage = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration.InterfaceTypesPage (this);

			// 
			// RestoreConfigurationWizard
			//
			this.Name = "RestoreConfigurationWizard";

			this.Load += new System.EventHandler(this.restoreConfigurationWizard_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.restoreConfigurationWizard_Closing);
		}

		#endregion
	}
}
