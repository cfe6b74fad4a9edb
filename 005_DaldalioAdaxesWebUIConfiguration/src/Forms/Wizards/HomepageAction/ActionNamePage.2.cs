/*
 * Provides a wizard page where the user enters a home page action's name, description and
 * confirmation text. UpdateData(false) fills the text boxes from the wizard and sets the wizard's
 * buttons, and UpdateData(true) copies the text back. ValidateData blocks leaving the page while
 * the name is blank. The resource manager created in InitializeComponent supplies the title,
 * subtitle and label texts, so the constructor must run it before any of them are read.
 */
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    internal class ActionNamePage : WinForms.Common.Wizard.WizardPageBase
    {
        private IHomePageActionWizard wizard;

        public ActionNamePage(IHomePageActionWizard wizard)
        {
            InitializeComponent();

            this.wizard = wizard;
        }

        private void UpdateControls()
        {
            // Builds a bit mask in which bit 1 is always set. Bit 4 is added for LinkToURL and
            // ChangePassowrd, and bit 2 for every other type, so LinkToURL gives 5 and other types
            // give 3.
            int buttons = 1;
            if (wizard.ActionType == HomePageActionType.LinkToURL || wizard.ActionType == HomePageActionType.ChangePassowrd)
            {
                buttons |= 4;
            }
            else
            {
                buttons |= 2;
            }
            this.wizard.SetWizardButtons(buttons);
        }

        public override string Title
        {
            get { return resources.GetString("title"); }
        }

        public override string Subtitle
        {
            get { return resources.GetString("subtitle"); }
        }

        public override void UpdateData(bool save)
        {
            if (save)
            {
                // Values are stored exactly as typed, without trimming, so surrounding spaces in
                // the name are kept.
                wizard.ActionName = nameTextBox.Text;
                wizard.ActionDescription = descriptionTextBox.Text;
                wizard.ActionConfirmation = confirmationTextBox.Text;
            }
            else
            {
                nameTextBox.Text = wizard.ActionName;
                descriptionTextBox.Text = wizard.ActionDescription;
                confirmationTextBox.Text = wizard.ActionConfirmation;
                // Buttons are only recomputed when the page is loaded, using the action type the
                // wizard holds at that moment.
                UpdateControls();
            }
        }

        public override bool ValidateData()
        {
            // The name is trimmed first, so a name of only spaces also fails; description and
            // confirmation may stay empty.
            if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                BalloonHelper.ShowBalloon(nameTextBox, ToolTipIcon.Error, Strings.UnspecifiedParameter, resources.GetString("unspecifiedActionName.Message"));
                return false;
            }
            return true;
        }
        
        #region designer code

        #region fields
        private Panel controlPanel;
        private Label nameLabel;
        private TextBox nameTextBox;
        private Label descriptionLabel;
        private TextBox descriptionTextBox;
        private Label confirmationLabel;
        private TextBox confirmationTextBox;
        private Label confirmationTipLabel;
        /// <summary>
        /// Assigned in InitializeComponent, then read by Title, Subtitle and the validation
        /// message.
        /// </summary>
        private ComponentResourceManager resources;
        #endregion // fields

        IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionNamePage));
            this.controlPanel = new System.Windows.Forms.Panel();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.confirmationLabel = new System.Windows.Forms.Label();
            this.confirmationTextBox = new System.Windows.Forms.TextBox();
            this.confirmationTipLabel = new System.Windows.Forms.Label();
            this.components = new Container();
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
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(16, 44);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 3;
            this.nameLabel.Text = resources.GetString("nameLabel.Text");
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
            this.descriptionLabel.Text = resources.GetString("descriptionLabel.Text");
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Location = new System.Drawing.Point(17, 111);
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
            this.confirmationLabel.Text = resources.GetString("confirmationLabel.Text");
            // 
            // confirmationTextBox
            // 
            this.confirmationTextBox.Location = new System.Drawing.Point(17, 186);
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
            this.confirmationTipLabel.Size = new System.Drawing.Size(560, 13);
            this.confirmationTipLabel.TabIndex = 9;
            this.confirmationTipLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.confirmationTipLabel.Text = resources.GetString("confirmationTipLabel.Text");
            // 
            // ActionNamePage
            // 
            this.ClientSize = new System.Drawing.Size(585, 469);
            this.Controls.Add(this.controlPanel);
            this.Name = "ActionNamePage";
            this.Text = resources.GetString("tabTitle");
            this.Controls.SetChildIndex(this.controlPanel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion // designer code
    }
}
