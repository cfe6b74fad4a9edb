/*
 * A modal dialog for editing the footer HTML of one web interface configuration. The settings
 * object passed to the constructor is the shared state. UpdateData(false) copies it into the text
 * box, and UpdateData(true) copies the text back into it. "Apply to all" copies the edited footer
 * into every configuration held by WebInterfaceConfigurationManager and saves each one. "Reset to
 * defaults" asks for confirmation, then resets the settings, saves them and refreshes the text
 * box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
	internal class CustomizeFooterDialog : ConfigurationSettingsBaseForm
	{
		/// <summary>
		/// Edited in place. SaveSettings, LoadSettings and IsModified all act on this same object.
		/// </summary>
		private readonly WebInterfacePageFooterSettings pageFooterSettings;

		private IContainer components;
		private Label footerHtmlLabel;
		private TextBox footerHtmlTextBox;
		private Label separatorLabel;
		private Button okButton;
		private Button cancelButton;
		private Button applyButton;
		private Button applyToAllButton;
		private Button resetToDefaultsButton;

		public CustomizeFooterDialog(WebInterfacePageFooterSettings initPageFooterSettings)
		{
			// Checked before InitializeComponent, because InternalInitialization reads these
			// settings right away.
			if (initPageFooterSettings == null)
			{
				throw new ArgumentNullException("initPageFooterSettings");
			}

			pageFooterSettings = initPageFooterSettings;

			InitializeComponent();
			InternalInitialization();
		}

		private void InternalInitialization()
		{
			// Fills the text box from the settings and sets whether the reset button is enabled.
			UpdateData(false);
		}

		private void ApplyToAllButtonClick(object sender, EventArgs e)
		{
			bool allApplied;
			using (new WaitCursor())
			{
				// The text box must be copied into the settings first, or SaveAllSettings would
				// copy the old HTML.
				UpdateData(true);
				allApplied = SaveAllSettings();
			}

			if (allApplied)
			{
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

			// Only Yes resets; No and Cancel do nothing. Short-circuit evaluation keeps
			// ResetToDefault from running unless Yes was chosen.
			if (result == DialogResult.Yes && ResetToDefault())
			{
				ConfiguratorLogger.LogInfo(Strings.PageFooterConfigurationSettingsResetMessage);
			}
		}

		protected override bool SaveSettings()
		{
			var configurationManager = WebInterfaceConfigurationManager.Instance;
			return configurationManager.SaveConfigurationSettings(pageFooterSettings, null);
		}

		protected override void LoadSettings()
		{
			pageFooterSettings.Load();
		}

		protected override void UpdateData(bool save)
		{
			if (save)
			{
				pageFooterSettings.Html = footerHtmlTextBox.Text;
			}
			else
			{
				footerHtmlTextBox.Text = pageFooterSettings.Html;
				UpdateControls();
			}
		}

		protected override bool IsModified()
		{
			return pageFooterSettings.IsModified();
		}

		private void UpdateControls()
		{
			// Reset is offered only when a default configuration object exists.
			resetToDefaultsButton.Enabled = (pageFooterSettings.DefaultConfigurationObject != null);
		}

		private bool SaveAllSettings()
		{
			var webInterfaceConfigurationManager = WebInterfaceConfigurationManager.Instance;

			// Stops at the first failed save. With three configurations where the second fails,
			// the first is saved, the second holds the copied values unsaved, and the third is
			// untouched. No log message is written.
			foreach (var webInterfaceConfiguration in webInterfaceConfigurationManager.Configurations)
			{
				pageFooterSettings.CopyTo(webInterfaceConfiguration.ConfigurationSettings.PageFooter);
				if (!webInterfaceConfigurationManager.SaveConfigurationSettings(
					webInterfaceConfiguration.ConfigurationSettings.PageFooter,
					null))
				{
					return false;
				}
			}

			return true;
		}

		private bool ResetToDefault()
		{
			pageFooterSettings.ResetToDefault();
			// If the save fails, the settings stay reset in memory, but the text box still shows
			// the old HTML.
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
			var resources = new ComponentResourceManager(typeof(CustomizeFooterDialog));
			footerHtmlLabel = new Label();
			footerHtmlTextBox = new TextBox();
			separatorLabel = new Label();
			okButton = new Button();
			cancelButton = new Button();
			applyButton = new Button();
			applyToAllButton = new Button();
			resetToDefaultsButton = new Button();
			SuspendLayout();
			// 
			// footerHtmlLabel
			// 
			resources.ApplyResources(footerHtmlLabel, "footerHtmlLabel");
			footerHtmlLabel.Name = "footerHtmlLabel";
			// 
			// footerHtmlTextBox
			// 
			resources.ApplyResources(footerHtmlTextBox, "footerHtmlTextBox");
			footerHtmlTextBox.Name = "footerHtmlTextBox";
			// 
			// separatorLabel
			// 
			resources.ApplyResources(separatorLabel, "separatorLabel");
			separatorLabel.BorderStyle = BorderStyle.Fixed3D;
			separatorLabel.Name = "separatorLabel";
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.Name = "okButton";
			okButton.Text = Strings.Ok;
			okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.Text = Strings.Cancel;
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// applyButton
			// 
			resources.ApplyResources(applyButton, "applyButton");
			applyButton.Name = "applyButton";
			applyButton.Text = Strings.Apply;
			applyButton.UseVisualStyleBackColor = true;
			// 
			// applyToAllButton
			// 
			resources.ApplyResources(applyToAllButton, "applyToAllButton");
			applyToAllButton.Name = "applyToAllButton";
			applyToAllButton.Text = Strings.ApplyToAll;
			applyToAllButton.UseVisualStyleBackColor = true;
			applyToAllButton.Click += ApplyToAllButtonClick;
			// 
			// resetToDefaultsButton
			// 
			resources.ApplyResources(resetToDefaultsButton, "resetToDefaultsButton");
			resetToDefaultsButton.Name = "resetToDefaultsButton";
			resetToDefaultsButton.Text = Strings.ResetToDefaults;
			resetToDefaultsButton.UseVisualStyleBackColor = true;
			resetToDefaultsButton.Click += ResetToDefaultsButtonClick;
			// 
			// CustomizeFooterDialog
			// 
			AcceptButton = okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add(resetToDefaultsButton);
			Controls.Add(applyToAllButton);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			Controls.Add(applyButton);
			Controls.Add(separatorLabel);
			Controls.Add(footerHtmlTextBox);
			Controls.Add(footerHtmlLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CustomizeFooterDialog";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
