/*
 * A Windows Forms pane with two buttons, each opening a modal dialog over sign-in settings from
 * the current web interface configuration. The pane holds no configuration of its own. Initialize
 * must supply a context before either button is clicked, and each click asks that context for the
 * current configuration again. Text, sizes and positions come from the control's resources,
 * applied in InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	public class SigninPaneControl : UserControl
	{
		#region Fields

        /// <summary>
        /// Set only by Initialize and null until then. Both click handlers throw if it is still
        /// null.
        /// </summary>
        private IConfigurationContext _configurationContext;

        private IContainer components;
        private GroupBox usernameGBox;
        private TableLayoutPanel usernameLayout;
        private Label usernamePromptLabel;
        private Button usernameConfigureOptionsButton;
        private GroupBox pageCustomizationGBox;
        private TableLayoutPanel pageCustomizationLayout;
        private Label pageCustomizationLabel;
        private Button pageCustomizationButton;
        private Panel panelGap01;

		#endregion Fields

		#region Constructors

		public SigninPaneControl()
		{
			InitializeComponent();
		}

		#endregion Constructors

		#region Event handlers

        private void UsernameConfigureOptionsButtonClick(object sender, EventArgs e)
        {
            if (_configurationContext == null) {
                throw new NullReferenceException("Configuration context isn't initialized.");
            }

            WebInterfaceConfiguration configuration = _configurationContext.GetCurrentConfiguration();

            if (configuration == null) {
                throw new NullReferenceException("Configuration is null.");
            }

            // The sign-in settings are reloaded before the dialog gets them, so the dialog starts
            // from freshly loaded values. The page customization handler does no such reload.
            configuration.ConfigurationSettings.SigninSettings.Load();

            WebInterfaceSigninSettings settings = configuration.ConfigurationSettings.SigninSettings;

            // The using block disposes the dialog once ShowDialog returns. The dialog result is
            // not read.
            using (ConfigureUsernameOptionsDialog configureUsernameOptionsDialog = new ConfigureUsernameOptionsDialog(settings)) {
                configureUsernameOptionsDialog.ShowDialog(this);
            }
        }

        private void PageCustomizationButtonClick(object sender, EventArgs e)
        {
            if (_configurationContext == null) {
                throw new NullReferenceException("Configuration context isn't initialized.");
            }

            WebInterfaceConfiguration configuration = _configurationContext.GetCurrentConfiguration();

            if (configuration == null) {
                throw new NullReferenceException("Configuration is null.");
            }

            WebInterfacePageSubHeaderSettings settings = configuration.ConfigurationSettings.SigninSettings.PageSubHeader;
            // The sub-header settings are passed straight from the current configuration. The
            // dialog's result is not read here.
            CustomizePageSubHeaderDialog dialog = new CustomizePageSubHeaderDialog(settings);
            dialog.ShowDialog(this);
        }

		#endregion Event handlers

        /// <summary>
        /// Must run before either button is clicked. A later call replaces the stored context.
        /// </summary>
        internal void Initialize(IConfigurationContext configurationContext)
        {
            _configurationContext = configurationContext;
        }

		#region Overriden methods

		/// <summary>
		/// Disposes the designer's component container, if one was created, before the base
		/// control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Overriden methods

		#region Component Designer generated code

        /// <summary>
        /// Every container's layout is suspended while its children are added and resumed at the
        /// end, so positions from the resources are laid out once.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SigninPaneControl));
            this.usernameGBox = new GroupBox();
            this.usernameLayout = new TableLayoutPanel();
            this.usernamePromptLabel = new Label();
            this.usernameConfigureOptionsButton = new Button();
            this.pageCustomizationGBox = new GroupBox();
            this.pageCustomizationLayout = new TableLayoutPanel();
            this.pageCustomizationLabel = new Label();
            this.pageCustomizationButton = new Button();
            this.panelGap01 = new Panel();
            this.usernameGBox.SuspendLayout();
            this.usernameLayout.SuspendLayout();
            this.pageCustomizationGBox.SuspendLayout();
            this.pageCustomizationLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // usernameGBox
            // 
            this.usernameGBox.Controls.Add(this.usernameLayout);
            resources.ApplyResources(this.usernameGBox, "usernameGBox");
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
            this.pageCustomizationGBox.Controls.Add(this.pageCustomizationLayout);
            resources.ApplyResources(this.pageCustomizationGBox, "pageCustomizationGBox");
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
            // SigninPaneControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pageCustomizationGBox);
            this.Controls.Add(this.panelGap01);
            this.Controls.Add(this.usernameGBox);
            this.Name = "SigninPaneControl";
            this.usernameGBox.ResumeLayout(false);
            this.usernameLayout.ResumeLayout(false);
            this.usernameLayout.PerformLayout();
            this.pageCustomizationGBox.ResumeLayout(false);
            this.pageCustomizationLayout.ResumeLayout(false);
            this.pageCustomizationLayout.PerformLayout();
            this.ResumeLayout(false);
        }

		#endregion Component Designer generated code

	}
}
