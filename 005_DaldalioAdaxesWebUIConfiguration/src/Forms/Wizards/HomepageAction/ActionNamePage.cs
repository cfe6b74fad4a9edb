/*
 * Collects the name, description and confirmation text of a home page action and moves them
 * between three text boxes and the wizard object. UpdateData(false) fills the boxes from the
 * wizard and then sets the wizard buttons from the action type. UpdateData(true) copies the box
 * texts back without touching the buttons. ValidateData holds the user on the page while the name
 * is blank. The title, subtitle and label texts all come from the resource manager that
 * InitializeComponent creates, so it must run before any of them is read.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    /// <summary>
    /// Name of new home page action settings page
    /// </summary>
    internal class ActionNamePage : WizardPageBase
    {
        /// <summary>
        /// Source and target of the three texts and receiver of the button mask. It is set once, in
        /// the constructor.
        /// </summary>
        private IHomePageActionWizard wizard;
        private ComponentResourceManager resources;

        /// <summary>
        /// Creates new instance of action name and 
        /// description page
        /// </summary>
        /// <param name="wizard">new home page action wizard</param>
        public ActionNamePage(IHomePageActionWizard wizard)
        {
            // Runs before the wizard is stored. It creates the controls, the components container
            // and the resource manager that Title and Subtitle read.
            InitializeComponent();
            this.wizard = wizard;
        }

        /// <summary>
        /// Updates state of page controls
        /// and buttons
        /// </summary>
        private void UpdateControls()
        {
            // The mask starts at 1, then adds 4 or 2 depending on the action type. LinkToURL or
            // ChangePassowrd gives 1 | 4 = 5, and any other type gives 1 | 2 = 3.
            int buttonsMask = 1;
            if (wizard.ActionType == HomePageActionType.LinkToURL ||
                wizard.ActionType == HomePageActionType.ChangePassowrd)
            {
                buttonsMask |= 4;
            }
            else
            {
                buttonsMask |= 2;
            }
            wizard.SetWizardButtons(buttonsMask);
        }

        /// <summary>
        /// Gets the title of the wizard page
        /// </summary>
        public override string Title
        {
            get
            {
                return resources.GetString("title");
            }
        }

        /// <summary>
        /// Gets the subtitle of the wizard page
        /// </summary>
        public override string Subtitle
        {
            get
            {
                return resources.GetString("subtitle");
            }
        }

        /// <summary>
        /// Loads the setting of the wizard page
        /// to the controls when <c>save</c> is false
        /// and or the controls setings to wizard setting
        /// object when <c>save</c> is true.
        /// </summary>
        public override void UpdateData(bool save)
        {
            if (save)
            {
                // Texts are stored exactly as typed and are not trimmed. Only the name is checked,
                // in ValidateData.
                wizard.ActionName =
                    nameTextBox.Text;
                wizard.ActionDescription =
                    descriptionTextBox.Text;
                wizard.ActionConfirmation =
                    confirmationTextBox.Text;
            }
            else
            {
                nameTextBox.Text =
                    wizard.ActionName;
                descriptionTextBox.Text =
                    wizard.ActionDescription;
                confirmationTextBox.Text =
                    wizard.ActionConfirmation;

                UpdateControls();
            }
        }

        /// <summary>
        /// Validates wizard page data.
        /// Returns true if data ot the page
        /// is valid. False if user should change
        /// entered data to make it valid
        /// </summary>
        /// <returns>true if wizard page
        /// data is ok</returns>
        public override bool ValidateData()
        {
            // Trim makes a name of only spaces count as empty, so "   " fails just like "". The
            // description and confirmation may stay empty.
            if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                // Shows an error balloon on the name box, passing the page's components container.
                // It uses the shared unspecified-parameter caption and this page's own message.
                BalloonHelper.ShowBalloon(
                    nameTextBox,
                    components,
                    ToolTipIcon.Error,
                    Adaxes.Web.UI.Configuration.Resources.Strings.UnspecifiedParameter,
                    resources.GetString("unspecifiedActionName.Message"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the Form and optionally 
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged
        /// resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, not from a finalizer;
            // the base class then releases the rest.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.resources = new ComponentResourceManager(typeof(ActionNamePage));
            this.controlPanel = new System.Windows.Forms.Panel();

            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();

            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();

            this.confirmationLabel = new System.Windows.Forms.Label();
            this.confirmationTextBox = new System.Windows.Forms.TextBox();
            this.confirmationTipLabel = new System.Windows.Forms.Label();

            //
            // NameLabel
            //
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(16, 44);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 3;
            this.nameLabel.Text = this.resources.GetString("nameLabel.Text");
            //
            // nameTextBox
            //
            this.nameTextBox.Location = new System.Drawing.Point(17, 60);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(558, 20);
            this.nameTextBox.TabIndex = 4;
            //
            // descriptionLabel
            //
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(16, 95);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(35, 13);
            this.descriptionLabel.TabIndex = 5;
            this.descriptionLabel.Text = this.resources.GetString("descriptionLabel.Text");
            //
            // descriptionTextBox
            //
            this.descriptionTextBox.Location = new System.Drawing.Point(17, 111);
            this.descriptionTextBox.AcceptsReturn = true;
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.Size = new System.Drawing.Size(558, 46);
            this.descriptionTextBox.TabIndex = 6;
            //
            // confirmationLabel
            //
            this.confirmationLabel.AutoSize = true;
            this.confirmationLabel.Location = new System.Drawing.Point(16, 170);
            this.confirmationLabel.Name = "confirmationLabel";
            this.confirmationLabel.Size = new System.Drawing.Size(35, 13);
            this.confirmationLabel.TabIndex = 7;
            this.confirmationLabel.Text = this.resources.GetString("confirmationLabel.Text");
            //
            // confirmationTextBox
            //
            this.confirmationTextBox.Location = new System.Drawing.Point(17, 186);
            this.confirmationTextBox.AcceptsReturn = true;
            this.confirmationTextBox.Multiline = true;
            this.confirmationTextBox.Name = "confirmationTextBox";
            this.confirmationTextBox.Size = new System.Drawing.Size(558, 46);
            this.confirmationTextBox.TabIndex = 8;
            //
            // confirmationTipLabel
            //
            this.confirmationTipLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.confirmationTipLabel.Location = new System.Drawing.Point(17, 234);
            this.confirmationTipLabel.Name = "confirmationTipLabel";
            this.confirmationTipLabel.Size = new System.Drawing.Size(560, 15);
            this.confirmationTipLabel.TabIndex = 9;
            this.confirmationTipLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.confirmationTipLabel.Text = this.resources.GetString("confirmationTipLabel.Text");
            //
            // controlPanel
            //
            this.controlPanel.Controls.Add(this.confirmationTipLabel);
            this.controlPanel.Controls.Add(this.confirmationTextBox);
            this.controlPanel.Controls.Add(this.confirmationLabel);
            this.controlPanel.Controls.Add(this.descriptionTextBox);
            this.controlPanel.Controls.Add(this.descriptionLabel);
            this.controlPanel.Controls.Add(this.nameTextBox);
            this.controlPanel.Controls.Add(this.nameLabel);
            this.controlPanel.Location = new System.Drawing.Point(10, 0);
            this.controlPanel.Size = new System.Drawing.Size(585, 469);
            //
            // ActionNamePage
            //
            this.ClientSize = new System.Drawing.Size(585, 469);
            this.Controls.Add(controlPanel);
            this.Name = "ActionNamePage";
            this.Text = resources.GetString("tabTitle");
            this.Controls.SetChildIndex(controlPanel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        private Panel controlPanel;
        private Label nameLabel;
        private TextBox nameTextBox;
        private Label descriptionLabel;
        private TextBox descriptionTextBox;
        private Label confirmationLabel;
        private TextBox confirmationTextBox;
        private Label confirmationTipLabel;

        #endregion
    }
}
