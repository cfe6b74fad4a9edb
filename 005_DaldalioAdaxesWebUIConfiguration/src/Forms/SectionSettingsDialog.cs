/*
 * Collects a section's title, description, hidden-by-default flag and, when adding, its kind.
 * Before showing the dialog, the caller sets Mode, the Allow flags and, when editing, Section; the
 * Load handler reads them to enable controls and fill fields. On OK, UpdateData(true) validates
 * the name and creates a settings object of the chosen kind if Section is null. It then writes the
 * fields into Section, which the caller reads after DialogResult.OK. In edit mode the kind radios
 * are disabled, so the existing object's class is kept.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    internal class SectionSettingsDialog : Form
    {
        /// <summary>
        /// AddSection lets the user choose the section kind; EditSection shows it locked.
        /// </summary>
        public enum SectionSettingsDialogMode
        {
            AddSection,
            EditSection
        }

        private SectionSettingsDialogMode mode;

        /// <summary>
        /// These default to true and only matter if set before the form loads, since
        /// InitializeControls reads them in the Load handler. The three section-kind flags apply
        /// only in AddSection mode.
        /// </summary>
        private bool allowAdditionalPropertiesSection = true;
        private bool allowMemberSection = true;
        private bool allowMemberOfSection = true;
        private bool allowShowAfterSpecifiedMoreOption = true;

        private WebInterfaceSectionSettings section;

        /// <summary>
        /// Passed unchanged to the constructor of whichever section class is created on OK.
        /// </summary>
        private string type;

        private IContainer components;
        private Label sectionNameLabel;
        private TextBox sectionNameTextBox;
        private Label sectionDescriptionLabel;
        private TextBox sectionDescriptionTextBox;
        private CheckBox specifyMoreCheckBox;
        private Label sectionTypeLabel;
        private RadioButton propertiesSectionRadioButton;
        private RadioButton membersSectionRadioButton;
        private RadioButton membershipSectionRadioButton;
        private RadioButton additionalPropertiesSectionRadioButton;
        private Label propertiesSectionLabel;
        private Label membersSectionLabel;
        private Label membershipSectionLabel;
        private Label additionalPropertiesSectionLabel;
        private Button okButton;
        private Button cancelButton;

        public SectionSettingsDialog(string type)
        {
            this.type = type;

            InitializeComponent();
        }

        public bool AllowShowAfterSpecifiedMoreOption
        {
            set { this.allowShowAfterSpecifiedMoreOption = value; }
        }

        public bool AllowAdditionalPropertiesSection
        {
            set { this.allowAdditionalPropertiesSection = value; }
        }

        public bool AllowMemberSection
        {
            set { this.allowMemberSection = value; }
        }

        public bool AllowMemberOfSection
        {
            set { this.allowMemberOfSection = value; }
        }

        public SectionSettingsDialogMode Mode
        {
            set { mode = value; }
        }

        /// <summary>
        /// Null means no section exists yet; after a successful OK it holds either the object
        /// passed in or a newly created one.
        /// </summary>
        public WebInterfaceSectionSettings Section
        {
            get
            {
                return section;
            }
            set
            {
                section = value;
            }
        }

        /// <summary>
        /// Controls are configured first, then filled from Section; the false returned for a null
        /// Section is ignored here.
        /// </summary>
        private void sectionSettingsDialog_Load(object sender, EventArgs e)
        {
            InitializeControls();
            UpdateData(false);
        }

        /// <summary>
        /// A false result keeps the dialog open, for example after an empty name or when no kind is
        /// selected.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (!UpdateData(true))
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Titles come from this form's resources. In edit mode every kind radio and label is
        /// disabled, leaving the checked radio showing the existing kind.
        /// </summary>
        private void InitializeControls()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionSettingsDialog));
            if (mode == SectionSettingsDialogMode.AddSection)
            {
                this.Text = resources.GetString("addSection");
                additionalPropertiesSectionRadioButton.Enabled = allowAdditionalPropertiesSection;
                additionalPropertiesSectionLabel.Enabled = allowAdditionalPropertiesSection;
                membershipSectionRadioButton.Enabled = allowMemberOfSection;
                membershipSectionLabel.Enabled = allowMemberOfSection;
                membersSectionRadioButton.Enabled = allowMemberSection;
                membersSectionLabel.Enabled = allowMemberSection;
            }
            else
            { 
                //edit section
                this.Text = resources.GetString("editSection");
                sectionTypeLabel.Enabled = false;
                propertiesSectionRadioButton.Enabled = false;
                propertiesSectionLabel.Enabled = false;
                membersSectionRadioButton.Enabled = false;
                membersSectionLabel.Enabled = false;
                membershipSectionRadioButton.Enabled = false;
                membershipSectionLabel.Enabled = false;
                additionalPropertiesSectionRadioButton.Enabled = false;
                additionalPropertiesSectionLabel.Enabled = false;
            }

            specifyMoreCheckBox.Enabled = allowShowAfterSpecifiedMoreOption;
        }

        private bool UpdateData(bool save)
        {
            if (save)
            {
                // Only null or empty names are rejected, so a name of spaces passes; the balloon
                // is shown on the name box and receives the form's components container.
                if (String.IsNullOrEmpty(sectionNameTextBox.Text))
                {
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionSettingsDialog));
                    Daldalio.Adaxes.WinForms.Common.Utils.BalloonHelper.ShowBalloon( sectionNameTextBox, components, ToolTipIcon.Error, resources.GetString("tooltip.Title"), resources.GetString("tooltip.Message") );
                    return false;
                }

                // A new object is created only when none was supplied, so in edit mode the
                // existing instance keeps its class. With no radio checked, nothing is created and
                // false is returned.
                if (this.section == null)
                {
                    if (this.propertiesSectionRadioButton.Checked)
                    {
                        this.section = new WebInterfaceFieldSectionSettings(type);
                    }
                    else if (this.membersSectionRadioButton.Checked)
                    {
                        this.section = new WebInterfaceMemberSectionSettings(type);
                    }
                    else if (this.membershipSectionRadioButton.Checked)
                    {
                        this.section = new WebInterfaceMemberOfSectionSettings(type);
                    }
                    else if (this.additionalPropertiesSectionRadioButton.Checked)
                    {
                        this.section = new WebInterfaceAdditionalPropertiesSectionSettings(type);
                    }
                    else
                    {
                        return false;
                    }
                }

                // Fields are written only after validation and creation succeed, so a rejected OK
                // leaves Section untouched.
                this.section.Title = this.sectionNameTextBox.Text;
                this.section.Description = this.sectionDescriptionTextBox.Text;
                this.section.HiddenByDefault = this.specifyMoreCheckBox.Checked;
            }
            else
            {
                // With no section, defaults are shown: the properties kind is checked, the hidden
                // flag is cleared and the text boxes stay empty.
                if (this.section == null)
                {
                    this.propertiesSectionRadioButton.Checked = true;
                    this.specifyMoreCheckBox.Checked = false;
                    return false;
                }
                this.sectionNameTextBox.Text = this.section.Title;
                this.sectionDescriptionTextBox.Text = this.section.Description;
                this.specifyMoreCheckBox.Checked = this.section.HiddenByDefault;

                // The radio is chosen by the section's runtime class; a class matching none of the
                // four leaves every radio unchecked by this code.
                if (this.section is WebInterfaceFieldSectionSettings)
                {
                    this.propertiesSectionRadioButton.Checked = true;
                }
                else if (this.section is WebInterfaceMemberSectionSettings)
                {
                    this.membersSectionRadioButton.Checked = true;
                }
                else if (this.section is WebInterfaceMemberOfSectionSettings)
                {
                    this.membershipSectionRadioButton.Checked = true;
                }
                else if (this.section is WebInterfaceAdditionalPropertiesSectionSettings)
                {
                    this.additionalPropertiesSectionRadioButton.Checked = true;
                }
            }
            return true;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The check box, type label, properties radio and its label sit at their base y plus
        /// heightDifference of 48, so the check box lands at 58+48=106 and the type label at 138.
        /// The other radios and labels take their positions from resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionSettingsDialog));
            this.sectionNameLabel = new System.Windows.Forms.Label();
            this.sectionNameTextBox = new System.Windows.Forms.TextBox();
            this.sectionDescriptionLabel = new System.Windows.Forms.Label();
            this.sectionDescriptionTextBox = new System.Windows.Forms.TextBox();
            this.specifyMoreCheckBox = new System.Windows.Forms.CheckBox();
            this.sectionTypeLabel = new System.Windows.Forms.Label();
            this.propertiesSectionRadioButton = new System.Windows.Forms.RadioButton();
            this.membersSectionRadioButton = new System.Windows.Forms.RadioButton();
            this.membershipSectionRadioButton = new System.Windows.Forms.RadioButton();
            this.additionalPropertiesSectionRadioButton = new System.Windows.Forms.RadioButton();
            this.propertiesSectionLabel = new System.Windows.Forms.Label();
            this.membersSectionLabel = new System.Windows.Forms.Label();
            this.membershipSectionLabel = new System.Windows.Forms.Label();
            this.additionalPropertiesSectionLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // sectionNameLabel
            // 
            this.sectionNameLabel.AutoSize = true;
            this.sectionNameLabel.Location = new System.Drawing.Point(9, 10);
            this.sectionNameLabel.Name = "sectionNameLabel";
            this.sectionNameLabel.Size = new System.Drawing.Size(75, 13);
            this.sectionNameLabel.TabIndex = 0;
            this.sectionNameLabel.Text = resources.GetString("sectionNameLabel.Text");
            // 
            // sectionNameTextBox
            // 
            this.sectionNameTextBox.Location = new System.Drawing.Point(11, 28);
            this.sectionNameTextBox.Name = "sectionNameTextBox";
            this.sectionNameTextBox.Size = new System.Drawing.Size(479, 20);
            this.sectionNameTextBox.TabIndex = 1;
            // 
            // sectionDescriptionLabel
            // 
            this.sectionDescriptionLabel.AutoSize = true;
            this.sectionDescriptionLabel.Location = new System.Drawing.Point(9, 58);
            this.sectionDescriptionLabel.Name = "sectionDescriptionLabel";
            this.sectionDescriptionLabel.Size = new System.Drawing.Size(75, 13);
            this.sectionDescriptionLabel.TabIndex = 0;
            this.sectionDescriptionLabel.Text = resources.GetString("sectionDescription.Text");
            // 
            // sectionDescriptionTextBox
            // 
            this.sectionDescriptionTextBox.Location = new System.Drawing.Point(11, 76);
            this.sectionDescriptionTextBox.Name = "sectionDescriptionTextBox";
            this.sectionDescriptionTextBox.Size = new System.Drawing.Size(479, 20);
            this.sectionDescriptionTextBox.TabIndex = 2;
            // 
            // specifyMoreCheckBox
            // 
            int heightDifference = 48;
            this.specifyMoreCheckBox.AutoSize = true;
            this.specifyMoreCheckBox.Location = new System.Drawing.Point(12, 58 + heightDifference);
            this.specifyMoreCheckBox.Name = "specifyMoreCheckBox";
            this.specifyMoreCheckBox.Size = new System.Drawing.Size(132, 17);
            this.specifyMoreCheckBox.TabIndex = 3;
            this.specifyMoreCheckBox.Text = resources.GetString("specifyMoreCheckBox.Text");
            this.specifyMoreCheckBox.UseVisualStyleBackColor = true;
            //
            // sectionTypeLabel
            //
            this.sectionTypeLabel.AutoSize = true;
            this.sectionTypeLabel.Location = new System.Drawing.Point(13, 90 + heightDifference);
            this.sectionTypeLabel.Name = "sectionTypeLabel";
            this.sectionTypeLabel.Size = new System.Drawing.Size(91, 13);
            this.sectionTypeLabel.TabStop = false;
            this.sectionTypeLabel.Text = resources.GetString("sectionTypeLabel.Text");
            // 
            // propertiesSectionRadioButton
            // 
            this.propertiesSectionRadioButton.AutoSize = true;
            this.propertiesSectionRadioButton.Location = new System.Drawing.Point(28, 110 + heightDifference);
            this.propertiesSectionRadioButton.Name = "propertiesSectionRadioButton";
            this.propertiesSectionRadioButton.Size = new System.Drawing.Size(166, 17);
            this.propertiesSectionRadioButton.TabIndex = 5;
            this.propertiesSectionRadioButton.TabStop = true;
            this.propertiesSectionRadioButton.Text = resources.GetString("propertiesSectionRadioButton.Text");
            this.propertiesSectionRadioButton.UseVisualStyleBackColor = true;
            // 
            // propertiesSectionLabel
            // 
            this.propertiesSectionLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.propertiesSectionLabel.Location = new System.Drawing.Point(45, 129 + heightDifference);
            this.propertiesSectionLabel.Name = "propertiesSectionLabel";
            this.propertiesSectionLabel.Size = ( (System.Drawing.Size)( resources.GetObject( "propertiesSectionLabel.Size" ) ) );
            this.propertiesSectionLabel.TabStop = false;
            this.propertiesSectionLabel.Text = resources.GetString("propertiesSectionLabel.Text");
            // 
            // membersSectionRadioButton
            // 
            this.membersSectionRadioButton.AutoSize = true;
            this.membersSectionRadioButton.Location = ( (System.Drawing.Point)( resources.GetObject( "membersSectionRadioButton.Location" ) ) );
            this.membersSectionRadioButton.Name = "membersSectionRadioButton";
            this.membersSectionRadioButton.Size = new System.Drawing.Size(162, 17);
            this.membersSectionRadioButton.TabIndex = 6;
            this.membersSectionRadioButton.TabStop = true;
            this.membersSectionRadioButton.Text = resources.GetString("membersSectionRadioButton.Text");
            this.membersSectionRadioButton.UseVisualStyleBackColor = true;
            // 
            // membersSectionLabel
            // 
            this.membersSectionLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.membersSectionLabel.Location = ( (System.Drawing.Point)( resources.GetObject( "membersSectionLabel.Location" ) ) );
            this.membersSectionLabel.Name = "membersSectionLabel";
            this.membersSectionLabel.Size = ( (System.Drawing.Size)( resources.GetObject( "membersSectionLabel.Size" ) ) );
            this.membersSectionLabel.TabIndex = 9;
            this.membersSectionLabel.Text = resources.GetString("membersSectionLabel.Text");
            // 
            // membershipSectionRadioButton
            // 
            this.membershipSectionRadioButton.AutoSize = true;
            this.membershipSectionRadioButton.Location = ( (System.Drawing.Point)( resources.GetObject( "membershipSectionRadioButton.Location" ) ) );
            this.membershipSectionRadioButton.Name = "membershipSectionRadioButton";
            this.membershipSectionRadioButton.Size = new System.Drawing.Size(176, 17);
            this.membershipSectionRadioButton.TabIndex = 6;
            this.membershipSectionRadioButton.TabStop = true;
            this.membershipSectionRadioButton.Text = resources.GetString("membershipSectionRadioButton.Text");
            this.membershipSectionRadioButton.UseVisualStyleBackColor = true;
            // 
            // membershipSectionLabel
            // 
            this.membershipSectionLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.membershipSectionLabel.Location = ( (System.Drawing.Point)( resources.GetObject( "membershipSectionLabel.Location" ) ) );
            this.membershipSectionLabel.Name = "membershipSectionLabel";
            this.membershipSectionLabel.Size = ( (System.Drawing.Size)( resources.GetObject( "membershipSectionLabel.Size" ) ) );
            this.membershipSectionLabel.TabIndex = 10;
            this.membershipSectionLabel.Text = resources.GetString("membershipSectionLabel.Text");
            // 
            // additionalPropertiesSectionRadioButton
            // 
            this.additionalPropertiesSectionRadioButton.AutoSize = true;
            this.additionalPropertiesSectionRadioButton.Location = ( (System.Drawing.Point)( resources.GetObject( "additionalPropertiesSectionRadioButton.Location" ) ) );
            this.additionalPropertiesSectionRadioButton.Name = "additionalPropertiesSectionRadioButton";
            this.additionalPropertiesSectionRadioButton.Size = new System.Drawing.Size(212, 17);
            this.additionalPropertiesSectionRadioButton.TabIndex = 7;
            this.additionalPropertiesSectionRadioButton.TabStop = true;
            this.additionalPropertiesSectionRadioButton.Text = resources.GetString("additionalPropertiesSectionRadioButton.Text");
            this.additionalPropertiesSectionRadioButton.UseVisualStyleBackColor = true;
            // 
            // additionalPropertiesSectionLabel
            // 
            this.additionalPropertiesSectionLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.additionalPropertiesSectionLabel.Location = ( (System.Drawing.Point)( resources.GetObject( "additionalPropertiesSectionLabel.Location" ) ) );
            this.additionalPropertiesSectionLabel.Name = "additionalPropertiesSectionLabel";
            this.additionalPropertiesSectionLabel.Size = new System.Drawing.Size(426, 27);
            this.additionalPropertiesSectionLabel.TabIndex = 11;
            this.additionalPropertiesSectionLabel.Text = resources.GetString("additionalPropertiesSectionLabel.Text");
            // 
            // okButton
            // 
            this.okButton.Location = ( (System.Drawing.Point)( resources.GetObject( "okButton.Location" ) ) );
            this.okButton.Name = "okButton";
            this.okButton.Size = ( (System.Drawing.Size)( resources.GetObject( "okButton.Size" ) ) );
            this.okButton.TabIndex = 12;
            this.okButton.Text = Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = ( (System.Drawing.Point)( resources.GetObject( "cancelButton.Location" ) ) );
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = ( (System.Drawing.Size)( resources.GetObject( "cancelButton.Size" ) ) );
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // SectionSettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = ( (System.Drawing.Size)( resources.GetObject( "sectionSettingsDialog.Size" ) ) );
            this.Controls.Add( this.cancelButton );
            this.Controls.Add( this.okButton );
            this.Controls.Add(this.additionalPropertiesSectionLabel);
            this.Controls.Add(this.membershipSectionLabel);
            this.Controls.Add(this.membersSectionLabel);
            this.Controls.Add(this.propertiesSectionLabel);
            this.Controls.Add(this.additionalPropertiesSectionRadioButton);
            this.Controls.Add(this.membershipSectionRadioButton);
            this.Controls.Add(this.membersSectionRadioButton);
            this.Controls.Add(this.propertiesSectionRadioButton);
            this.Controls.Add(this.sectionTypeLabel);
            this.Controls.Add(this.specifyMoreCheckBox);
            this.Controls.Add(this.sectionDescriptionTextBox);
            this.Controls.Add(this.sectionDescriptionLabel);
            this.Controls.Add(this.sectionNameTextBox);
            this.Controls.Add(this.sectionNameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddSectionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.sectionSettingsDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
