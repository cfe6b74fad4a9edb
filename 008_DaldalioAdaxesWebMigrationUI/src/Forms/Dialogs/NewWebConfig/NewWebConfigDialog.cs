using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.Migration.UI.Properties;
using Daldalio.Adaxes.Web.Migration.UI.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Dialogs.NewWebConfig
{
	/// <summary>
	/// Form for entering new web config name and display name.
	/// </summary>
	internal partial class NewWebConfigDialog : Form
	{
		#region Fields

		private HashSet<string> existingConfigNames;
		private HashSet<string> existingConfigDisplayNames;
		private string configName;
		private string configDisplayName;
		private bool currentComputerOnly;

		#endregion

		// Constructors

		/// <summary>
		/// Initiates an instance of NewWebConfigDialog
		/// </summary>
		/// <param name="allNames">List of names used by other configs</param>
		/// <param name="allDisplayNames">List of display names used by other configs</param>
		public NewWebConfigDialog(HashSet<string> allNames, HashSet<string> allDisplayNames)
		{
			this.existingConfigNames = allNames;
			this.existingConfigDisplayNames = allDisplayNames;

			InitializeComponent();

			// Defaults to all web servers, so CurrentComputerOnly is false unless the user picks
			// the other option.
			this.radioAllWebServers.Checked = true;

			string radioLabel = this.radioCurrentOnly.Text;
			// The localized caption may carry a {0} placeholder for this computer's fully
			// qualified DNS name; without one the text is left as is.
			if (radioLabel.Contains("{0}"))
			{
				string myComputerName = SafeNativeMethods.GetComputerName(Daldalio.Adaxes.Interop.ComputerNameFormat.DnsFullyQualified);
				string caption = string.Format(CultureInfo.InvariantCulture, radioLabel, myComputerName);
				this.radioCurrentOnly.Text = caption;
			}
		}

		// Properties

		/// <summary>
		/// Configuration name
		/// </summary>
		internal string ConfigName
		{
			get { return this.configName; }
		}

		/// <summary>
		/// Configuration display name
		/// </summary>
		internal string ConfigDisplayName
		{
			get { return this.configDisplayName; }
		}

		/// <summary>
		/// Create config only on current computer
		/// </summary>
		internal bool CurrentComputerOnly
		{
			get { return this.currentComputerOnly; }
		}

		// Event handlers

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Runs before FormClosing validation; if validation cancels, these keep the rejected
			// input until OK is clicked again.
			this.configName = this.nameTextBox.Text;
			this.configDisplayName = this.displayNameTextBox.Text;
			this.currentComputerOnly = this.radioCurrentOnly.Checked;
		}

		private void NewWebConfigDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Cancel, Escape or the close box close the dialog without validation.
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}

			// BalloonHelper needs a container to own its tooltips; creating it here lets Dispose
			// release them.
			if (components == null)
			{
				this.components = new Container();
			}

			char[] forbiddenChars = new char[]
			{
				'\\', '/', '&', '?', '#', '%', '<', '>',
			};

			string trimmedName = this.nameTextBox.Text.Trim();
			if (string.IsNullOrEmpty(trimmedName))
			{
				BalloonHelper.ShowBalloon(this.nameTextBox, this.components, ToolTipIcon.Error,
					Strings.SpecifyConfigNameBalloonTitle, Strings.FieldCannotByEmptyBalloonMsg);
				// Cancelling keeps the dialog open; returning reports only the first problem
				// found.
				e.Cancel = true;
				return;
			}
			else if (trimmedName.IndexOfAny(forbiddenChars) >= 0)
			{
				// Make the message
				StringBuilder forbiddenCharsList = new StringBuilder();
				foreach (char ch in forbiddenChars)
				{
					// Single spaces separate the characters, e.g. "\ / & ? # % < >".
					if (forbiddenCharsList.Length > 0)
					{
						// We explicitly don't use localizable list separator
						// to not confuse user with characters names
						forbiddenCharsList.Append(' ');
					}

					forbiddenCharsList.Append(ch);
				}

				string msg = string.Format(CultureInfo.CurrentCulture,
									Strings.ConfigNameInvalidMsgTemplate, forbiddenCharsList);

				BalloonHelper.ShowBalloon(this.nameTextBox, this.components, ToolTipIcon.Error,
					Strings.ConfigNameInvalidTitle, msg);
				e.Cancel = true;
				return;
			}

			// The name must be unique
			if (this.existingConfigNames.Contains(trimmedName))
			{
				BalloonHelper.ShowBalloon(this.nameTextBox, this.components, ToolTipIcon.Error,
					Strings.ConfigNameNotUniqueTitle, Strings.ConfigNameNotUniqueMsg);
				e.Cancel = true;
				return;
			}

			string trimmedDisplayName = this.displayNameTextBox.Text.Trim();
			// An empty display name falls back to the trimmed name, which then must not clash with
			// existing display names either.
			if (string.IsNullOrEmpty(trimmedDisplayName))
			{
				trimmedDisplayName = trimmedName;
			}

			// The display name must be unique as well
			if (this.existingConfigDisplayNames.Contains(trimmedDisplayName))
			{
				BalloonHelper.ShowBalloon(this.displayNameTextBox, this.components, ToolTipIcon.Error,
					Strings.ConfigNameNotUniqueTitle, Strings.ConfigDisplayNameNotUniqueMsg);
				e.Cancel = true;
				return;
			}
		}

		/// <summary>
		/// The handle check keeps this from creating the text box handle when the text changes
		/// during InitializeComponent.
		/// </summary>
		private void nameTextBox_TextChanged(object sender, EventArgs e)
		{
			// Show the name as the cue banner of the display name text box
			if (this.displayNameTextBox.IsHandleCreated)
			{
				const uint EM_SETCUEBANNER = 0x1501;
				string name = this.nameTextBox.Text;
				// A wParam of 1 keeps the cue banner visible while the box has focus.
				SafeNativeMethods.SendMessage(this.displayNameTextBox.Handle, EM_SETCUEBANNER, new IntPtr(1), name);
			}
		}
	}
}
