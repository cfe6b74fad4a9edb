// The sign-in page sub-header dialog, written after CustomizeFooterDialog (the page footer's): the
// sub-header HTML of the sign-in settings, applied to one or all web interfaces.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
	/// <summary>
	/// Edits the sub-header HTML of the sign-in settings passed in. The overrides below give the
	/// base form its load, save, modified check and transfer between the text box and the settings.
	/// </summary>
	internal class CustomizePageSubHeaderDialog : ConfigurationSettingsBaseForm
	{
		/// <summary>
		/// This is the caller's object, edited in place. Reset, save and Apply to all all work on
		/// this same instance.
		/// </summary>
		private readonly WebInterfacePageSubHeaderSettings pageSubHeaderSettings;

		private IContainer components;
		private Label subHeaderHtmlLabel;
		private TextBox subHeaderHtmlTextBox;
		private Label separatorLabel;
		private Button okButton;
		private Button cancelButton;
		private Button applyButton;
		private Button applyToAllButton;
		private Button resetToDefaultsButton;

		public CustomizePageSubHeaderDialog(WebInterfacePageSubHeaderSettings initPageSubHeaderSettings)
		{
			if (initPageSubHeaderSettings == null)
			{
				throw new ArgumentNullException("initPageSubHeaderSettings");
			}

			pageSubHeaderSettings = initPageSubHeaderSettings;

			InitializeComponent();
			InternalInitialization();
		}

		private void InternalInitialization()
		{
			// Fills the text box from the settings and enables Reset only when a default
			// configuration object exists.
			UpdateData(false);
		}

		private void ApplyToAllButtonClick(object sender, EventArgs e)
		{
			bool allApplied;
			using (new WaitCursor())
			{
				allApplied = SaveAllSettings();
			}

			if (allApplied)
			{
				// Logs success only if every web interface saved. A failed save logs nothing here.
				ConfiguratorLogger.LogInfo(Strings.SettingsAppliedToAllWebInterfaces);
			}
		}

		private void ResetToDefaultsButtonClick(object sender, EventArgs e)
		{
			var result = MessageBox.Show(Strings.ResetSettingsConfirmation,
				Text,
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Exclamation,
				MessageBoxDefaultButton.Button1,
				MainForm.CurrentCultureMessageBoxOptions);

			// Only Yes resets; No and Cancel do nothing. A reset whose save fails is not logged.
			if (result == DialogResult.Yes && ResetToDefault())
			{
				ConfiguratorLogger.LogInfo(Strings.PageSubheaderConfigurationSettingsResetMessage);
			}
		}

		protected override bool SaveSettings()
		{
			var configurationManager = WebInterfaceConfigurationManager.Instance;
			return configurationManager.SaveConfigurationSettings(pageSubHeaderSettings, null);
		}

		protected override void LoadSettings()
		{
			pageSubHeaderSettings.Load();
		}

		protected override void UpdateData(bool save)
		{
			if (save)
			{
				// When saving, the text box is copied into the settings; otherwise the settings
				// are copied into the box and the Reset button state is refreshed.
				pageSubHeaderSettings.Html = subHeaderHtmlTextBox.Text;
			}
			else
			{
				subHeaderHtmlTextBox.Text = pageSubHeaderSettings.Html;
				UpdateControls();
			}
		}

		protected override bool IsModified()
		{
			return pageSubHeaderSettings.IsModified();
		}

		private void UpdateControls()
		{
			resetToDefaultsButton.Enabled = (pageSubHeaderSettings.DefaultConfigurationObject != null);
		}

		/// <summary>
		/// Copies these settings into each web interface's sign-in sub-header and saves it. It
		/// stops at the first failed save, so earlier interfaces stay saved and later ones are
		/// neither copied nor saved.
		/// </summary>
		private bool SaveAllSettings()
		{
			var webInterfaceConfigurationManager = WebInterfaceConfigurationManager.Instance;

			foreach (var webInterfaceConfiguration in webInterfaceConfigurationManager.Configurations)
			{
				pageSubHeaderSettings.CopyTo(webInterfaceConfiguration.ConfigurationSettings.SigninSettings.PageSubHeader);
				if (!webInterfaceConfigurationManager.SaveConfigurationSettings(
					webInterfaceConfiguration.ConfigurationSettings.SigninSettings.PageSubHeader,
					null))
				{
					return false;
				}
			}

			return true;
		}

		private bool ResetToDefault()
		{
			// Defaults are applied in memory first. If the save then fails, the text box is not
			// refreshed, although the settings object already holds the defaults.
			pageSubHeaderSettings.ResetToDefault();
			if (!SaveSettings())
			{
				return false;
			}

			UpdateData(false);
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			subHeaderHtmlLabel = new Label();
			subHeaderHtmlTextBox = new TextBox();
			separatorLabel = new Label();
			okButton = new Button();
			cancelButton = new Button();
			applyButton = new Button();
			applyToAllButton = new Button();
			resetToDefaultsButton = new Button();
			SuspendLayout();
			// 
			// subHeaderHtmlLabel
			// 
			subHeaderHtmlLabel.SetBounds(12, 12, 460, 16);
			subHeaderHtmlLabel.Name = "subHeaderHtmlLabel";
			// 
			// subHeaderHtmlTextBox
			// 
			subHeaderHtmlTextBox.SetBounds(12, 32, 460, 200);
			subHeaderHtmlTextBox.Multiline = true;
			subHeaderHtmlTextBox.ScrollBars = ScrollBars.Both;
			subHeaderHtmlTextBox.Name = "subHeaderHtmlTextBox";
			// 
			// separatorLabel
			// 
			separatorLabel.SetBounds(12, 244, 460, 2);
			separatorLabel.BorderStyle = BorderStyle.Fixed3D;
			separatorLabel.Name = "separatorLabel";
			// 
			// okButton
			// 
			okButton.SetBounds(235, 256, 75, 23);
			okButton.DialogResult = DialogResult.OK;
			okButton.Name = "okButton";
			okButton.Text = Strings.Ok;
			okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			cancelButton.SetBounds(316, 256, 75, 23);
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.Text = Strings.Cancel;
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// applyButton
			// 
			applyButton.SetBounds(397, 256, 75, 23);
			applyButton.Name = "applyButton";
			applyButton.Text = Strings.Apply;
			applyButton.UseVisualStyleBackColor = true;
			// 
			// applyToAllButton
			// 
			applyToAllButton.SetBounds(93, 256, 100, 23);
			applyToAllButton.Name = "applyToAllButton";
			applyToAllButton.Text = Strings.ApplyToAll;
			applyToAllButton.UseVisualStyleBackColor = true;
			applyToAllButton.Click += ApplyToAllButtonClick;
			// 
			// resetToDefaultsButton
			// 
			resetToDefaultsButton.SetBounds(12, 256, 75, 23);
			resetToDefaultsButton.Name = "resetToDefaultsButton";
			resetToDefaultsButton.Text = Strings.ResetToDefaults;
			resetToDefaultsButton.UseVisualStyleBackColor = true;
			resetToDefaultsButton.Click += ResetToDefaultsButtonClick;
			// 
			// CustomizePageSubHeaderDialog
			// 
			AcceptButton = okButton;
			ClientSize = new System.Drawing.Size(484, 291);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add(resetToDefaultsButton);
			Controls.Add(applyToAllButton);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			Controls.Add(applyButton);
			Controls.Add(separatorLabel);
			Controls.Add(subHeaderHtmlTextBox);
			Controls.Add(subHeaderHtmlLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CustomizePageSubHeaderDialog";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
