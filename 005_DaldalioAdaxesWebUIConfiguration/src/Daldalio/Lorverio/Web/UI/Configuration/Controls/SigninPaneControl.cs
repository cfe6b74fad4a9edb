/*
 * Settings pane for the web interface's sign-in behaviour, driven by an IConfigurationContext
 * passed to Initialize, through which every handler reads the current configuration. The username
 * options and sub-header buttons pass settings objects straight to dialogs. The brute-force button
 * edits a copy and writes it back only on OK. The two authentication buttons change the IIS setup
 * through AuthSettingIISHelper, then refresh the controls and call the context's
 * ContextChangeHandler. Which authentication group box is visible follows AutoLogon.Enabled.
 */
#region

using System;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BruteForceProtection;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System.IO;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using System.Drawing;

#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// SigninPaneControl implementation.
	/// </summary>
	public class SignInPaneControl : UserControl
	{
		#region Constants

		/// <summary>
		/// Relative path, resolved against the folder of the configuration file in
		/// ShowAuthHelpDialog.
		/// </summary>
		private const string HelpFileName = @"Help\UsingWebInterface.SingleSignOnBrowserConfiguration.html";
		/// <summary>
		/// Used only to format the brute-force group box caption.
		/// </summary>
		private static readonly CultureInfo ic = CultureInfo.InvariantCulture;

		#endregion

		#region Fields

		/// <summary>
		/// Set by Initialize and null until then; the option handlers throw and UpdateControls only
		/// repositions the help links while it is null.
		/// </summary>
		private IConfigurationContext configurationContext;

		private System.ComponentModel.IContainer components;
		private GroupBox usernameGBox;
		private TableLayoutPanel usernameLayout;
		private Label usernamePromptLabel;
		private Button usernameConfigureOptionsButton;
		private GroupBox pageCustomizationGBox;
		private TableLayoutPanel pageCustomizationLayout;
		private Label pageCustomizationLabel;
		private Button pageCustomizationButton;
		private Panel panelGap01;
		private Panel panelGap02;
		private GroupBox authWinGBox;
		private Label authWinLabel;
		private Label YoullAlsoNeedToLabel;
		private Button setupWinAuthButton;
		private LinkLabel formsAuthViewHelpLink;
		private GroupBox authFormsGBox;
		private Label authFormsLabel;
		private LinkLabel winAuthViewHelpLink;
		private Button setupFormsAuthButton;
		private Panel panelGap03;
		private GroupBox bruteGBox;
		private LinkLabel brutePromptLabel;
		private Button bruteButton;

		#endregion

		#region Constructor

		public SignInPaneControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Events

		/// <summary>
		/// Calls Load and then LoadDataFromService on the sign-in settings, then passes that same
		/// object to the dialog; the dialog result is not examined.
		/// </summary>
		private void UsernameConfigureOptionsButtonClick(object sender, EventArgs e)
		{
			if (configurationContext == null)
			{
				throw new InvalidOperationException(Strings.ConfigurationContextIsNull);
			}

			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();

			if (configuration == null)
			{
				throw new InvalidOperationException(Strings.ConfigurationIsNull);
			}

			configuration.ConfigurationSettings.SigninSettings.Load();
			configuration.ConfigurationSettings.SigninSettings.LoadDataFromService();

			WebInterfaceSigninSettings settings = configuration.ConfigurationSettings.SigninSettings;

			using (ConfigureUserNameOptionsDialog configOptionsDialog = new ConfigureUserNameOptionsDialog(settings))
			{
				configOptionsDialog.ShowDialog(this);
			}
		}

		/// <summary>
		/// Unlike the username handler, this passes the sub-header settings without reloading them,
		/// and the result is ignored.
		/// </summary>
		private void PageCustomizationButtonClick(object sender, EventArgs e)
		{
			if (configurationContext == null)
			{
				throw new InvalidOperationException(Strings.ConfigurationContextIsNull);
			}

			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();

			if (configuration == null)
			{
				throw new InvalidOperationException(Strings.ConfigurationIsNull);
			}
			WebInterfacePageSubHeaderSettings settings = configuration.ConfigurationSettings.SigninSettings.PageSubHeader;

			using (CustomizePageSubHeaderDialog configOptionsDialog = new CustomizePageSubHeaderDialog(settings))
			{
				configOptionsDialog.ShowDialog(this);
			}
		}

		#endregion

		#region Methods

		#region Initialization

		/// <summary>
		/// Must run before any handler that needs the context; it stores the context and
		/// immediately refreshes the controls from it.
		/// </summary>
		internal void Initialize(IConfigurationContext configContext)
		{
			configurationContext = configContext;
			UpdateControls();
		}

		/// <summary>
		/// With fromControls true it returns at once and nothing is read from the controls;
		/// otherwise it refreshes them from the configuration.
		/// </summary>
		internal void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				return;
			}

			UpdateControls();
		}

		private void UpdateControls()
		{
			// Each help link is moved into the other group box, so the link on screen is the one
			// inside whichever box is visible; this runs even when there is no context yet.
			formsAuthViewHelpLink.Parent = authWinGBox;
			formsAuthViewHelpLink.BackColor = Color.Transparent;

			winAuthViewHelpLink.Parent = authFormsGBox;
			winAuthViewHelpLink.BackColor = Color.Transparent;

			if (configurationContext == null)
			{
				return;
			}


			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();
			WebInterfaceAutoLogonSettings settings = configuration.ConfigurationSettings.AutoLogon;

			// With auto logon enabled, the Windows setup box is hidden and the forms box, with its
			// button to switch back, is shown; with it disabled, the reverse.
			if (settings.Enabled)
			{
				authWinGBox.Visible = false;
				authFormsGBox.Visible = true;
			}
			else
			{
				authWinGBox.Visible = true;
				authFormsGBox.Visible = false;
			}

			UpdateBruteForceProtectionHeaderText();
		}

		/// <summary>
		/// Builds the caption as "prefix (suffix)"; for example, with protection enabled it is
		/// BruteForceProtectionText followed by EnabledText in parentheses.
		/// </summary>
		private void UpdateBruteForceProtectionHeaderText()
		{
			if (configurationContext == null)
			{
				return;
			}

			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();
			bool enabled = configuration.ConfigurationSettings.BruteForceProtection.Enabled;
			string prefix = Strings.BruteForceProtectionText;
			string suffix = enabled ? Strings.EnabledText : Strings.DisabledText;
			string progressFormat = string.Format(ic, "{0} ({1})", prefix, suffix);
			bruteGBox.Text = progressFormat;
		}

		#endregion

		#region Sing-In behavior

		/// <summary>
		/// Steps: check for IIS 7, take the parent form's title as the caption, and ask for
		/// confirmation if the computer is not trusted for delegation. Then try to set delegation
		/// and switch authentication on. The controls and context are refreshed whether or not the
		/// change succeeded.
		/// </summary>
		private void SetupWinAuthButtonClick(object sender, EventArgs e)
		{
			string caption = Strings.ApplicationTitle;

			// This check uses the application title; the caption is replaced by the parent form's
			// text only afterwards.
			if (!IIS7Helper.DemandIIS7(this, caption + " - " + Strings.MissingDLLErrorCaptionText))
			{
				return;
			}

			if (ParentForm != null)
			{
				caption = ParentForm.Text;
			}

			if (!AuthSettingIISHelper.GetTrustedForDelegation())
			{
				string confirmMessage = Strings.ConfirmEnableTrustDelegationForThisComputer;

				var res = MessageBox.Show(confirmMessage, caption,
					MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Warning,
					MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions);

				// No and Cancel both abort before anything is changed.
				if (res != DialogResult.Yes)
				{
					return;
				}
			}

			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();

			bool operationSucceded = true;
			// An exception from either call is logged and only suppresses the success message.
			try
			{
				AuthSettingIISHelper.TrySetTrustedForDelegation();
				AuthSettingIISHelper.SetAuthSetting(
					WebInterfaceConfigurationManager.Instance,
					configuration,
					true);
			}
			catch (Exception ex)
			{
				ConfiguratorLogger.Log(MessageType.Error, ex);
				operationSucceded = false;
			}

			if (operationSucceded)
			{
				MessageBox.Show(Strings.AutologonHasBeenEnabled, caption,
					MessageBoxButtons.OK,
					MessageBoxIcon.Information,
					MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions);
			}

			// Runs on failure too, so the visible group box matches whatever AutoLogon now holds
			// in the configuration.
			UpdateControls();
			configurationContext.ContextChangeHandler();
		}

		/// <summary>
		/// Same flow as SetupWinAuthButtonClick, but it passes false to SetAuthSetting and skips
		/// the delegation check and prompt.
		/// </summary>
		private void setupFormsAuthButton_Click(object sender, EventArgs e)
		{
			string caption = Strings.ApplicationTitle;

			if (!IIS7Helper.DemandIIS7(this, caption + " - " + Strings.MissingDLLErrorCaptionText))
			{
				return;
			}

			if (ParentForm != null)
			{
				caption = ParentForm.Text;
			}

			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();

			bool operationSucceded = true;

			try
			{
				AuthSettingIISHelper.SetAuthSetting(
					WebInterfaceConfigurationManager.Instance,
					configuration,
					false);
			}
			catch (Exception ex)
			{
				ConfiguratorLogger.Log(MessageType.Error, ex);
				operationSucceded = false;
			}

			if (operationSucceded)
			{
				MessageBox.Show(Strings.AutologonHasBeenDisabled, caption,
					MessageBoxButtons.OK,
					MessageBoxIcon.Information,
					MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions);
			}

			UpdateControls();
			configurationContext.ContextChangeHandler();
		}

		private void formsAuthViewHelpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ShowAuthHelpDialog();
		}

		private void winAuthViewHelpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ShowAuthHelpDialog();
		}

		/// <summary>
		/// The help file is looked up beside the configuration file: for a configuration in folder
		/// F, the page is F plus HelpFileName. If the configuration object is not a
		/// System.Configuration.Configuration, the cast throws. A null directory returns silently,
		/// and a missing file shows an error box.
		/// </summary>
		private void ShowAuthHelpDialog()
		{
			// locating the Help file in the Config folder
			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();
			string configPath = ((System.Configuration.Configuration)configuration.ConfigurationObject).FilePath;
			string configFolder = Path.GetDirectoryName(configPath);

			if (configFolder == null)
			{
				return;
			}

			configPath = Path.Combine(configFolder, HelpFileName);

			string caption = "";

			if (ParentForm != null)
			{
				caption = ParentForm.Text;
			}

			if (!File.Exists(configPath))
			{
				MessageBox.Show(Strings.FailedToLaunchHelp, caption,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1,
					MainForm.CurrentCultureMessageBoxOptions);

				return;
			}

			using (AuthHelpViewerDialog authHelpView = new AuthHelpViewerDialog(configPath))
			{
				// Shown without an owner, unlike the other dialogs in this pane, which pass this.
				authHelpView.ShowDialog();
			}
		}

		#endregion

		/// <summary>
		/// Works on a copy: a temporary settings object of the same ConfigurationType is filled
		/// with CopyTo. The dialog writes into it only on OK, and then it is copied back. Cancel
		/// leaves the configuration untouched, and the caption is refreshed either way.
		/// </summary>
		private void bruteButton_Click(object sender, EventArgs arg)
		{
			if (configurationContext == null)
			{
				throw new InvalidOperationException(Strings.ConfigurationContextIsNull);
			}

			WebInterfaceConfiguration configuration = configurationContext.GetCurrentConfiguration();

			if (configuration == null)
			{
				throw new InvalidOperationException(Strings.ConfigurationIsNull);
			}

			WebInterfaceBruteForceProtectionSettings settings = configuration.ConfigurationSettings.BruteForceProtection;
			// Passes a callback that does nothing.
			IAdmServiceSchema schema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(
				settings.ConfigurationType,
				(e) => { });

			WebInterfaceBruteForceProtectionSettings temporary = new WebInterfaceBruteForceProtectionSettings(settings.ConfigurationType);
			settings.CopyTo(temporary);

			using (ConfigureBruteForceProtectionDialog dialog = new ConfigureBruteForceProtectionDialog())
			{
				dialog.SetData(temporary, schema);
				DialogResult dr = dialog.ShowDialog(this);

				if (DialogResult.OK == dr)
				{
					dialog.GetDataFromControls(temporary);
					temporary.CopyTo(settings);
				}
			}

			UpdateBruteForceProtectionHeaderText();
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Disposes the designer container before the base control's own cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Text, sizes and positions come from the resource file through ApplyResources; code sets
		/// only names, link colours, table cells and event wiring. The SuspendLayout and
		/// ResumeLayout pairs defer layout until every child has been added.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignInPaneControl));
			this.usernameGBox = new GroupBox();
			this.usernameLayout = new TableLayoutPanel();
			this.usernamePromptLabel = new Label();
			this.usernameConfigureOptionsButton = new Button();
			this.pageCustomizationGBox = new GroupBox();
			this.pageCustomizationLayout = new TableLayoutPanel();
			this.pageCustomizationLabel = new Label();
			this.pageCustomizationButton = new Button();
			this.panelGap01 = new Panel();
			this.panelGap02 = new Panel();
			this.authWinGBox = new GroupBox();
			this.formsAuthViewHelpLink = new LinkLabel();
			this.YoullAlsoNeedToLabel = new Label();
			this.setupWinAuthButton = new Button();
			this.authWinLabel = new Label();
			this.authFormsGBox = new GroupBox();
			this.winAuthViewHelpLink = new LinkLabel();
			this.setupFormsAuthButton = new Button();
			this.authFormsLabel = new Label();
			this.panelGap03 = new Panel();
			this.bruteGBox = new GroupBox();
			this.bruteButton = new Button();
			this.brutePromptLabel = new LinkLabel();
			this.usernameGBox.SuspendLayout();
			this.usernameLayout.SuspendLayout();
			this.pageCustomizationGBox.SuspendLayout();
			this.pageCustomizationLayout.SuspendLayout();
			this.authWinGBox.SuspendLayout();
			this.authFormsGBox.SuspendLayout();
			this.bruteGBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// usernameGBox
			// 
			resources.ApplyResources(this.usernameGBox, "usernameGBox");
			this.usernameGBox.Controls.Add(this.usernameLayout);
			this.usernameGBox.Name = "usernameGBox";
			this.usernameGBox.TabStop = false;
			// 
			// usernameLayout
			// 
			resources.ApplyResources(this.usernameLayout, "usernameLayout");
			this.usernameLayout.Controls.Add(this.usernamePromptLabel, 0, 0);
			this.usernameLayout.Controls.Add(this.usernameConfigureOptionsButton, 1, 1);
			this.usernameLayout.Name = "usernameLayout";
			// 
			// usernamePromptLabel
			// 
			resources.ApplyResources(this.usernamePromptLabel, "usernamePromptLabel");
			this.usernamePromptLabel.Name = "usernamePromptLabel";
			this.usernameLayout.SetRowSpan(this.usernamePromptLabel, 3);
			this.usernamePromptLabel.UseMnemonic = false;
			// 
			// usernameConfigureOptionsButton
			// 
			resources.ApplyResources(this.usernameConfigureOptionsButton, "usernameConfigureOptionsButton");
			this.usernameConfigureOptionsButton.Name = "usernameConfigureOptionsButton";
			this.usernameConfigureOptionsButton.UseVisualStyleBackColor = true;
			this.usernameConfigureOptionsButton.Click += new EventHandler(this.UsernameConfigureOptionsButtonClick);
			// 
			// pageCustomizationGBox
			// 
			resources.ApplyResources(this.pageCustomizationGBox, "pageCustomizationGBox");
			this.pageCustomizationGBox.Controls.Add(this.pageCustomizationLayout);
			this.pageCustomizationGBox.Name = "pageCustomizationGBox";
			this.pageCustomizationGBox.TabStop = false;
			// 
			// pageCustomizationLayout
			// 
			resources.ApplyResources(this.pageCustomizationLayout, "pageCustomizationLayout");
			this.pageCustomizationLayout.Controls.Add(this.pageCustomizationLabel, 0, 0);
			this.pageCustomizationLayout.Controls.Add(this.pageCustomizationButton, 1, 1);
			this.pageCustomizationLayout.Name = "pageCustomizationLayout";
			// 
			// pageCustomizationLabel
			// 
			resources.ApplyResources(this.pageCustomizationLabel, "pageCustomizationLabel");
			this.pageCustomizationLabel.Name = "pageCustomizationLabel";
			this.pageCustomizationLayout.SetRowSpan(this.pageCustomizationLabel, 3);
			this.pageCustomizationLabel.UseMnemonic = false;
			// 
			// pageCustomizationButton
			// 
			resources.ApplyResources(this.pageCustomizationButton, "pageCustomizationButton");
			this.pageCustomizationButton.Name = "pageCustomizationButton";
			this.pageCustomizationButton.UseVisualStyleBackColor = true;
			this.pageCustomizationButton.Click += new EventHandler(this.PageCustomizationButtonClick);
			// 
			// panelGap01
			// 
			resources.ApplyResources(this.panelGap01, "panelGap01");
			this.panelGap01.Name = "panelGap01";
			// 
			// panelGap02
			// 
			resources.ApplyResources(this.panelGap02, "panelGap02");
			this.panelGap02.Name = "panelGap02";
			// 
			// authWinGBox
			// 
			resources.ApplyResources(this.authWinGBox, "authWinGBox");
			this.authWinGBox.Controls.Add(this.formsAuthViewHelpLink);
			this.authWinGBox.Controls.Add(this.YoullAlsoNeedToLabel);
			this.authWinGBox.Controls.Add(this.setupWinAuthButton);
			this.authWinGBox.Controls.Add(this.authWinLabel);
			this.authWinGBox.Name = "authWinGBox";
			this.authWinGBox.TabStop = false;
			// 
			// formsAuthViewHelpLink
			// 
			resources.ApplyResources(this.formsAuthViewHelpLink, "formsAuthViewHelpLink");
			this.formsAuthViewHelpLink.BackColor = SystemColors.Control;
			this.formsAuthViewHelpLink.LinkColor = Color.FromArgb(100, 139, 203);
			this.formsAuthViewHelpLink.Name = "formsAuthViewHelpLink";
			this.formsAuthViewHelpLink.TabStop = true;
			this.formsAuthViewHelpLink.VisitedLinkColor = Color.FromArgb(100, 139, 203);
			this.formsAuthViewHelpLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.formsAuthViewHelpLink_LinkClicked);
			// 
			// YoullAlsoNeedToLabel
			// 
			resources.ApplyResources(this.YoullAlsoNeedToLabel, "YoullAlsoNeedToLabel");
			this.YoullAlsoNeedToLabel.Name = "YoullAlsoNeedToLabel";
			// 
			// setupWinAuthButton
			// 
			resources.ApplyResources(this.setupWinAuthButton, "setupWinAuthButton");
			this.setupWinAuthButton.Name = "setupWinAuthButton";
			this.setupWinAuthButton.Tag = "";
			this.setupWinAuthButton.UseVisualStyleBackColor = true;
			this.setupWinAuthButton.Click += new EventHandler(this.SetupWinAuthButtonClick);
			// 
			// authWinLabel
			// 
			resources.ApplyResources(this.authWinLabel, "authWinLabel");
			this.authWinLabel.Name = "authWinLabel";
			this.authWinLabel.UseMnemonic = false;
			// 
			// authFormsGBox
			// 
			resources.ApplyResources(this.authFormsGBox, "authFormsGBox");
			this.authFormsGBox.Controls.Add(this.winAuthViewHelpLink);
			this.authFormsGBox.Controls.Add(this.setupFormsAuthButton);
			this.authFormsGBox.Controls.Add(this.authFormsLabel);
			this.authFormsGBox.Name = "authFormsGBox";
			this.authFormsGBox.TabStop = false;
			// 
			// winAuthViewHelpLink
			// 
			resources.ApplyResources(this.winAuthViewHelpLink, "winAuthViewHelpLink");
			this.winAuthViewHelpLink.LinkColor = Color.FromArgb(100, 139, 203);
			this.winAuthViewHelpLink.Name = "winAuthViewHelpLink";
			this.winAuthViewHelpLink.TabStop = true;
			this.winAuthViewHelpLink.VisitedLinkColor = Color.FromArgb(100, 139, 203);
			this.winAuthViewHelpLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.winAuthViewHelpLink_LinkClicked);
			// 
			// setupFormsAuthButton
			// 
			resources.ApplyResources(this.setupFormsAuthButton, "setupFormsAuthButton");
			this.setupFormsAuthButton.Name = "setupFormsAuthButton";
			this.setupFormsAuthButton.UseVisualStyleBackColor = true;
			this.setupFormsAuthButton.Click += new EventHandler(this.setupFormsAuthButton_Click);
			// 
			// authFormsLabel
			// 
			resources.ApplyResources(this.authFormsLabel, "authFormsLabel");
			this.authFormsLabel.Name = "authFormsLabel";
			this.authFormsLabel.UseMnemonic = false;
			// 
			// panelGap03
			// 
			resources.ApplyResources(this.panelGap03, "panelGap03");
			this.panelGap03.Name = "panelGap03";
			// 
			// bruteGBox
			// 
			resources.ApplyResources(this.bruteGBox, "bruteGBox");
			this.bruteGBox.Controls.Add(this.bruteButton);
			this.bruteGBox.Controls.Add(this.brutePromptLabel);
			this.bruteGBox.Name = "bruteGBox";
			this.bruteGBox.TabStop = false;
			// 
			// bruteButton
			// 
			resources.ApplyResources(this.bruteButton, "bruteButton");
			this.bruteButton.Name = "bruteButton";
			this.bruteButton.UseVisualStyleBackColor = true;
			this.bruteButton.Click += new EventHandler(this.bruteButton_Click);
			// 
			// brutePromptLabel
			// 
			resources.ApplyResources(this.brutePromptLabel, "brutePromptLabel");
			this.brutePromptLabel.Name = "brutePromptLabel";
			// 
			// SignInPaneControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.bruteGBox);
			this.Controls.Add(this.panelGap03);
			this.Controls.Add(this.authFormsGBox);
			this.Controls.Add(this.authWinGBox);
			this.Controls.Add(this.panelGap02);
			this.Controls.Add(this.pageCustomizationGBox);
			this.Controls.Add(this.panelGap01);
			this.Controls.Add(this.usernameGBox);
			this.DoubleBuffered = true;
			this.Name = "SignInPaneControl";
			this.usernameGBox.ResumeLayout(false);
			this.usernameLayout.ResumeLayout(false);
			this.usernameLayout.PerformLayout();
			this.pageCustomizationGBox.ResumeLayout(false);
			this.pageCustomizationLayout.ResumeLayout(false);
			this.pageCustomizationLayout.PerformLayout();
			this.authWinGBox.ResumeLayout(false);
			this.authFormsGBox.ResumeLayout(false);
			this.bruteGBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
