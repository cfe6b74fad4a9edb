/*
 * Lets the user choose the backup file to restore from, either by typing a path or through an
 * open-file dialog, and passes the choice to the owning restore wizard. When the page is shown,
 * UpdateData copies the wizard's file name into the text box. When the page is left, UpdateData
 * writes the typed path back, classifies the file as a configuration file or a zip backup, and for
 * a zip backup fills the wizard's Map. ValidateData decides whether the user may move on and stops
 * at the first failed check, showing a balloon or message box for it.
 */
using ConfigurationManager = Daldalio.Adaxes.Web.UI.Configuration.Settings.ConfigurationManager;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Web.Compilation;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
	internal class FileNamePage : WizardPageBase
	{
		/// <summary>
		/// Owning wizard; its FileName, FileType and Map hold the state this page shares with the
		/// next page.
		/// </summary>
		private IRestoreConfigurationWizard wizard;

		private System.ComponentModel.ComponentResourceManager resources;
		/// <summary>
		/// Ordinal, case-insensitive comparison, so retyping the same path in a different case
		/// counts as unchanged.
		/// </summary>
		private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

		#region Windows Form Designer generated Fields

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.Label fileNameLabel;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.Button browseButton;

		#endregion

		public FileNamePage(IRestoreConfigurationWizard wizard)
		{
			InitializeComponent();
			
			this.wizard = wizard;
		}

		public override string Title
		{
			get { return String.Empty; }
		}

		public override string Subtitle
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// CheckFileExists is off, so the dialog returns any typed name; whether the file exists is
		/// checked later in ValidateData.
		/// </summary>
		private void browseButton_Click (object sender, EventArgs e)
		{
			using (var fileDialog = new OpenFileDialog ())
			{
				fileDialog.Title = wizard.Caption;
				fileDialog.Filter = Strings.ConfigFileFilter;
				fileDialog.AddExtension = false;
				fileDialog.CheckFileExists = false;

				// The path helpers throw on text with invalid path characters; the empty catch
				// then leaves the dialog on its defaults.
				try
				{
					fileDialog.InitialDirectory = Path.GetDirectoryName (fileNameTextBox.Text);
					fileDialog.FileName = Path.GetFileName (fileNameTextBox.Text);
				}
				catch (Exception)
				{
				}

				// Empty when the text held no directory part (for example just "backup.zip", or
				// nothing), so the dialog falls back to the default backup folder.
				if (String.IsNullOrEmpty (fileDialog.InitialDirectory))
				{
					fileDialog.InitialDirectory = BackupFileNameHelper.DefaultDirectory;
				}

				if (fileDialog.ShowDialog () == DialogResult.OK)
				{
					fileNameTextBox.Text = fileDialog.FileName;
				}
			}
		}

		void UpdateControls ()
		{
			// Back and Next are always both enabled here; whether Next may actually proceed is
			// decided by ValidateData.
			wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Next));
		}

		public override void UpdateData (bool fromControls)
		{
			if (fromControls)
			{
				using (new WaitCursor ())
				{
					// The file is re-read only when the path differs from the wizard's or no map
					// exists yet, so going Back and then Next with the same file leaves the
					// existing Map entries untouched.
					if (!cmp.Equals (wizard.FileName, fileNameTextBox.Text) || wizard.Map.Count == 0)
					{
						wizard.FileName = fileNameTextBox.Text;
						// Any file the .NET configuration system can open is treated as a single
						// configuration file; every other file is treated as a zip backup.
						wizard.FileType = BackupFileHelper.IsApplicationConfigurationFile (fileNameTextBox.Text) ? BackupFileType.ConfigurationFile : BackupFileType.ZipBackupFile;

						if (wizard.FileType == BackupFileType.ZipBackupFile)
						{
							ConfigurationManager.RestoreProgress.FillMap(wizard.FileName, wizard.Map);
						}
					}
				}
			}
			else
			{
				fileNameTextBox.Text = wizard.FileName;
				UpdateControls();
			}
		}

		public override bool ValidateData()
		{
			// The wizard's zip restore unpacks this sample archive next to the backup, so a
			// missing sample blocks the page whatever file was chosen.
			if (!File.Exists (ConfigurationManager.Restore.SampleConfigZipPath))
			{
				var caption = string.Empty;
				// FindForm returns null when the page is not hosted in a form, which leaves the
				// balloon caption empty.
				var messageBoxForm = FindForm ();
				if (messageBoxForm != null)
				{
					caption = messageBoxForm.Text;
				}

				BalloonHelper.ShowBalloon (this.fileNameLabel, this.components,
				                           ToolTipIcon.Error, caption,
				                           String.Format (CultureInfo.InvariantCulture, Strings.RestoreFailedFileNotFoundTemplate,
				                                          ConfigurationManager.Restore.SampleConfigZipPath));
				return false;
			}

			if (!FileNameEditorValidator.Validate (fileNameTextBox, components))
			{
				return false;
			}

			if (!File.Exists (fileNameTextBox.Text))
			{
				BalloonHelper.ShowBalloon (fileNameTextBox, components,
					ToolTipIcon.Error, resources.GetString("invalidFileName"), resources.GetString("fileDoesNotExist.Message"));

				return false;
			}

			try
			{
				// Throws with a user-readable message when the file is neither a configuration
				// file nor a zip with a Web.config one folder deep; that message is shown
				// unchanged.
				BackupFileHelper.Validate (fileNameTextBox.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show (ex.Message, wizard.Caption,
					MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);

				return false;
			}

			return true;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.resources = new System.ComponentModel.ComponentResourceManager (typeof (FileNamePage));

			this.titleLabel = new System.Windows.Forms.Label ();
			this.fileNameLabel = new System.Windows.Forms.Label ();
			this.fileNameTextBox = new System.Windows.Forms.TextBox ();
			this.browseButton = new System.Windows.Forms.Button ();

			// 
			// titleLabel
			// 
			this.titleLabel.Location = new System.Drawing.Point (12, 20);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = (System.Drawing.Size) resources.GetObject ("titleLabel.Size");
			this.titleLabel.TabIndex = 101;
			this.titleLabel.Text = resources.GetString ("titleLabel.Text");

			// 
			// fileNameLabel
			// 
			this.fileNameLabel.AutoSize = true;
			this.fileNameLabel.Font = new Font (fileNameLabel.Font, FontStyle.Bold);
			this.fileNameLabel.Location = new System.Drawing.Point (27, 54);
			this.fileNameLabel.Name = "titleLabel";
			this.fileNameLabel.Size = new System.Drawing.Size(368, 13);
			this.fileNameLabel.TabIndex = 102;
			this.fileNameLabel.Text = resources.GetString ("fileNameLabel.Text");

			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Location = new System.Drawing.Point(29, 70);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = (System.Drawing.Size)resources.GetObject("fileNameTextBox.Size");
			this.fileNameTextBox.TabIndex = 103;

			// 
			// browseButton
			// 
			this.browseButton.Location = (System.Drawing.Point)resources.GetObject("browseButton.Location");
			this.browseButton.Name = "okButton";
			this.browseButton.Size = (System.Drawing.Size)resources.GetObject("browseButton.Size");
			this.browseButton.TabIndex = 104;
			this.browseButton.Text = resources.GetString("browseButton.Text");
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);

			// 
			// SelectActionPage
			// 
			this.ClientSize = new System.Drawing.Size (495, 315);

			this.Controls.Add (this.titleLabel);
			this.Controls.Add (this.fileNameLabel);
			this.Controls.Add (this.fileNameTextBox);
			this.Controls.Add (this.browseButton);

			this.Name = "SelectActionPage";

			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
