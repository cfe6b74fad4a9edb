/*
 * A wizard page that edits how a homepage action picks its target container. It covers restricting
 * selection to a subtree, presetting a default container, limiting selection to OUs, filtering the
 * displayed objects and deferring the search. UpdateData(false) configures the DN and filter
 * editors, copies wizard values into the controls, then calls UpdateControls to set which
 * dependent controls are enabled. UpdateData(true) writes the control states back to the wizard.
 * ValidateData checks the required DNs, checks that the default container lies within the root
 * subtree when both are literal DNs, and checks that the filter is non-empty with well-formed
 * value references.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal class TargetContainerSelectionPage : WizardPageBase
    {
        /// <summary>
        /// Shared wizard state that UpdateData reads and writes; UpdateControls also uses it for
        /// the action type and to set the wizard buttons.
        /// </summary>
        private IHomePageActionWizard wizard;

        /// <summary>
        /// Created in InitializeComponent; supplies layout values, the title and subtitle, and
        /// every validation message, so it must exist before Title or Subtitle is read.
        /// </summary>
        private ComponentResourceManager resources;
        /// <summary>
        /// Passed to Validate and BalloonHelper when error balloons are shown, and disposed in
        /// Dispose.
        /// </summary>
        private IContainer components;
        private Panel controlPanel;
        private CheckBox allowSelectingOnlySubtreeCheckBox;
        private Label allowSelectingOnlySubtreeLabel;
        private ViewExamplesLinkButton allowSelectingOnlySubtreeExampleLink;
        private TextBoxWithDnValueRef allowSelectingOnlySubtreeTextBox;
        private CheckBox disallowSelectingThisOUCheckBox;
        private Label disallowSelectingThisOULabel;
        private CheckBox selectSpecificADContainerCheckBox;
        private Label selectSpecificADContainerLabel;
        private ViewExamplesLinkButton selectSpecificADContainerExampleLink;
        private TextBoxWithDnValueRef selectSpecificADContainerTextBox;
        private CheckBox alwaysUseThisContainerCheckBox;
        private Label alwaysUseThisContainerLabel;
        private CheckBox allowSelectingOnlyOUsCheckBox;
        private Label allowSelectingOnlyOUsLabel;
        private CheckBox displayObjectsFilterCheckBox;
        private Label displayObjectsFilterLabel;
        private TextBoxWithValueRef displayObjectsFilterTextBox;
        private Label allowPendingDisplayLabel;
        private CheckBox allowPendingDisplayCheckBox;
        private ViewExamplesLinkButton ldapFilterExampleLink;

        /// <summary>
        /// Initializes a new instance of the TargetContainerSelectionPage class
        /// </summary>
        public TargetContainerSelectionPage(IHomePageActionWizard wizard)
        {
            // InitializeComponent runs before wizard is assigned; it only wires handlers, and
            // those reach wizard through UpdateControls after the user clicks.
            InitializeComponent();
            this.wizard = wizard;
        }

        /// <summary>
        /// Click handler shared by the check boxes whose state changes which other controls are
        /// enabled.
        /// </summary>
        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Recomputes enabled states top-down from the check boxes, then refreshes the wizard
        /// buttons.
        /// </summary>
        private void UpdateControls()
        {
            bool enabled = selectSpecificADContainerCheckBox.Checked;

            selectSpecificADContainerLabel.Enabled = enabled;
            selectSpecificADContainerTextBox.Enabled = enabled;
            selectSpecificADContainerExampleLink.Enabled = enabled;
            alwaysUseThisContainerCheckBox.Enabled = enabled;
            alwaysUseThisContainerLabel.Enabled = enabled;

            // "Always use" counts only while the specific-container box is checked; e.g. specific
            // checked plus always checked gives true, which disables the filter, OU-only, subtree
            // and deferred-search options below.
            bool alwaysUseThisContainerEnabled = enabled && alwaysUseThisContainerCheckBox.Checked;

            displayObjectsFilterCheckBox.Enabled = !alwaysUseThisContainerEnabled;
            allowSelectingOnlyOUsCheckBox.Enabled = displayObjectsFilterCheckBox.Enabled;
            allowSelectingOnlyOUsLabel.Enabled = allowSelectingOnlyOUsCheckBox.Enabled;

            // A checked filter box still yields false here when always-use has disabled it, so the
            // filter text box and link stay disabled.
            bool enableFilter = displayObjectsFilterCheckBox.Enabled && displayObjectsFilterCheckBox.Checked;

            displayObjectsFilterTextBox.Enabled = enableFilter;
            displayObjectsFilterLabel.Enabled = enableFilter;
            ldapFilterExampleLink.Enabled = enableFilter;

            allowSelectingOnlySubtreeCheckBox.Enabled = !alwaysUseThisContainerEnabled;

            // The subtree editors need the box both checked and enabled, so they follow always-use
            // as well.
            bool allowSelectingOnlySubtreeEnabled = allowSelectingOnlySubtreeCheckBox.Checked && allowSelectingOnlySubtreeCheckBox.Enabled;

            disallowSelectingThisOUCheckBox.Enabled = allowSelectingOnlySubtreeEnabled && !alwaysUseThisContainerEnabled;
            disallowSelectingThisOULabel.Enabled = allowSelectingOnlySubtreeEnabled && !alwaysUseThisContainerEnabled;
            allowSelectingOnlySubtreeLabel.Enabled = allowSelectingOnlySubtreeEnabled;
            allowSelectingOnlySubtreeTextBox.Enabled = allowSelectingOnlySubtreeEnabled;
            allowSelectingOnlySubtreeExampleLink.Enabled = allowSelectingOnlySubtreeEnabled;

            allowPendingDisplayCheckBox.Enabled = !alwaysUseThisContainerEnabled;
            allowPendingDisplayLabel.Enabled = allowPendingDisplayCheckBox.Enabled;

            // Button flags for the wizard: 1 is always set, 2 is added for create, modify and copy
            // actions, and 4 for every other action type; e.g. Modify yields 3, any other type
            // yields 5.
            int flags = 1;

            if (wizard.ActionType.In(HomePageActionType.CreateNew, HomePageActionType.Modify, HomePageActionType.Copy))
            {
                flags = flags | 2;
            }
            else
            {
                flags = flags | 4;
            }

            wizard.SetWizardButtons(flags);
        }

        #region Properties

        /// <summary>
        /// Page title read from the resource key "title".
        /// </summary>
        public override string Title
        {
            get { return resources.GetString("title"); }
        }

        /// <summary>
        /// Page subtitle read from the resource key "subtitle".
        /// </summary>
        public override string Subtitle
        {
            get { return resources.GetString("subtitle"); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// With save true it copies control states into the wizard; with save false it prepares the
        /// editors and loads wizard values into the controls.
        /// </summary>
        public override void UpdateData(bool save)
        {
            if (save)
            {
                wizard.AllowSelectingOnlyUnderSubtree = allowSelectingOnlySubtreeCheckBox.Checked;
                wizard.RootContainerDn = allowSelectingOnlySubtreeTextBox.Text;
                wizard.DisallowSelectingRootContainer = disallowSelectingThisOUCheckBox.Checked;

                wizard.SelectDefaultTargetContainer = selectSpecificADContainerCheckBox.Checked;
                wizard.TargetContainerDn = selectSpecificADContainerTextBox.Text;
                wizard.AlwaysUseDefaultContainer = alwaysUseThisContainerCheckBox.Checked;
                wizard.AllowSelectingOUsOnly = allowSelectingOnlyOUsCheckBox.Checked;

                wizard.SelectContainerMatchingFilterOnly = displayObjectsFilterCheckBox.Checked;
                wizard.TargetContainerSelectionFilter = displayObjectsFilterTextBox.Text;
                wizard.TargetContainerAutoStartSearch = !allowPendingDisplayCheckBox.Checked;
            }
            else
            {
                // The editors are configured before their text is set; both DN boxes share one
                // container-DN configuration and object-type list, each tied to its own example
                // link.
                var containerDnConfig = Config.ContainerDn(wizard.ConfigurationType);
                allowSelectingOnlySubtreeTextBox.Configure(containerDnConfig, wizard.GetValRefObjectTypes(),
                                                           allowSelectingOnlySubtreeExampleLink);
                selectSpecificADContainerTextBox.Configure(containerDnConfig, wizard.GetValRefObjectTypes(),
                                                           selectSpecificADContainerExampleLink);
                displayObjectsFilterTextBox.ConfigureAsSingleLine(wizard.AdmService.GetSchemaOrDefault(), wizard.GetValRefObjectTypes());

                allowSelectingOnlySubtreeCheckBox.Checked = wizard.AllowSelectingOnlyUnderSubtree;
                allowSelectingOnlySubtreeTextBox.Text = wizard.RootContainerDn;
                disallowSelectingThisOUCheckBox.Checked = wizard.DisallowSelectingRootContainer;

                selectSpecificADContainerCheckBox.Checked = wizard.SelectDefaultTargetContainer;
                selectSpecificADContainerTextBox.Text = wizard.TargetContainerDn;
                alwaysUseThisContainerCheckBox.Checked = wizard.AlwaysUseDefaultContainer;
                allowSelectingOnlyOUsCheckBox.Checked = wizard.AllowSelectingOUsOnly;
                
                displayObjectsFilterCheckBox.Checked = wizard.SelectContainerMatchingFilterOnly;
                displayObjectsFilterTextBox.Text = wizard.TargetContainerSelectionFilter;
                allowPendingDisplayCheckBox.Checked = !wizard.TargetContainerAutoStartSearch;

                // Setting Checked in code does not raise Click, so enabled states are recomputed
                // here once every value is loaded.
                UpdateControls();
            }
        }

        /// <summary>
        /// Stops at the first failing check and returns false; true means every applicable check
        /// passed.
        /// </summary>
        public override bool ValidateData()
        {
            // The subtree DN is required only while its box is checked and enabled, so it is
            // skipped when always-use has disabled it.
            if (allowSelectingOnlySubtreeCheckBox.Checked && allowSelectingOnlySubtreeCheckBox.Enabled 
                && !allowSelectingOnlySubtreeTextBox.EditBox.Validate(components, resources.GetString("unspecifiedContainerDN.Message")))
            {
                return false;
            }

            // The default container DN is required whenever its box is checked, regardless of
            // always-use.
            if (selectSpecificADContainerCheckBox.Checked
                && !selectSpecificADContainerTextBox.EditBox.Validate(components, resources.GetString("unspecifiedContainerDN.Message")))
            {
                return false;
            }

            //validate container path
            if (allowSelectingOnlySubtreeCheckBox.Checked && selectSpecificADContainerCheckBox.Checked && !alwaysUseThisContainerCheckBox.Checked 
                && !allowSelectingOnlySubtreeTextBox.EditBox.ContainsValueReferences()          //foolproof, check whenever possible
                && !selectSpecificADContainerTextBox.EditBox.ContainsValueReferences())
            {
                // Containment is checked only when both boxes are checked, always-use is off, and
                // neither DN holds value references; e.g. root OU=Sales,DC=x with target
                // OU=East,OU=Sales,DC=x passes either way.
                DN rootDN = new DN(allowSelectingOnlySubtreeTextBox.Text);
                DN targetDN = new DN(selectSpecificADContainerTextBox.Text);
                if (disallowSelectingThisOUCheckBox.Checked)
                {
                    // With the root excluded, the target must be a descendant; a target equal to
                    // the root is accepted only in the else branch.
                    if (!targetDN.IsDescendantOf(rootDN))
                    {
                        BalloonHelper.ShowBalloon(selectSpecificADContainerTextBox, components, ToolTipIcon.Error,
                                                  Strings.InvalidValue,
                                                  resources.GetString("notDescendantError.Message"));
                        return false;
                    }
                }
                else
                {
                    //if roots are equal, the target container is allowed
                    if (!targetDN.Equals(rootDN) && !targetDN.IsDescendantOf(rootDN))
                    {
                        BalloonHelper.ShowBalloon(selectSpecificADContainerTextBox, components, ToolTipIcon.Error,
                                                  Strings.InvalidValue,
                                                  resources.GetString("notDescendantError.Message"));
                        return false;
                    }
                }
            }
            
            //validate filter
            if (displayObjectsFilterCheckBox.Enabled && displayObjectsFilterCheckBox.Checked)
            {
                // Checked under the same enabled-and-checked condition that UpdateControls uses to
                // enable the filter text box.
                string filter = displayObjectsFilterTextBox.Text;

                // A filter of only whitespace counts as unspecified.
                if (String.IsNullOrEmpty(filter.Trim()))
                {
                    BalloonHelper.ShowBalloon(displayObjectsFilterTextBox, components, ToolTipIcon.Error,
                                              Strings.UnspecifiedParameter,
                                              resources.GetString("unspecifiedLDAPFilter.Message"));
                    return false;
                }

                // Returns -1 when the value references are well formed; any other position is
                // passed to the balloon, which is shown on the inner edit box.
                int errorPos = DNEditorValidator.GetFirstValueRefErrorPos(filter);

                if (errorPos > -1)
                {
                    BalloonHelper.ShowBalloon(displayObjectsFilterTextBox.EditBox, components, ToolTipIcon.Error,
                                              Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errorPos);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// components is disposed only on explicit disposal; base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Methods

        #region Component Designer generated code

        /// <summary>
        /// Builds the controls with positions and texts from resources. It wires
        /// updateControlsEvent to the subtree, disallow-root, specific-container, always-use and
        /// filter boxes. The OU-only and pending-display boxes are not wired because UpdateControls
        /// never reads their Checked state.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.resources = new ComponentResourceManager(typeof(TargetContainerSelectionPage));
            this.controlPanel = new Panel();
            this.allowSelectingOnlySubtreeCheckBox = new CheckBox();
            this.allowSelectingOnlySubtreeLabel = new Label();
            this.allowSelectingOnlySubtreeExampleLink = new ViewExamplesLinkButton();
            this.allowSelectingOnlySubtreeTextBox = new TextBoxWithDnValueRef();
            this.disallowSelectingThisOUCheckBox = new CheckBox();
            this.disallowSelectingThisOULabel = new Label();
            this.selectSpecificADContainerCheckBox = new CheckBox();
            this.selectSpecificADContainerLabel = new Label();
            this.selectSpecificADContainerExampleLink = new ViewExamplesLinkButton();
            this.selectSpecificADContainerTextBox = new TextBoxWithDnValueRef();
            this.alwaysUseThisContainerCheckBox = new CheckBox();
            this.alwaysUseThisContainerLabel = new Label();
            this.allowSelectingOnlyOUsCheckBox = new CheckBox();
            this.allowSelectingOnlyOUsLabel = new Label();
            this.displayObjectsFilterCheckBox = new CheckBox();
            this.displayObjectsFilterLabel = new Label();
            this.displayObjectsFilterTextBox = new TextBoxWithValueRef();
            this.ldapFilterExampleLink = new ViewExamplesLinkButton();
            this.allowPendingDisplayCheckBox = new CheckBox();
            this.allowPendingDisplayLabel = new Label();
            this.components = new Container();
            // 
            // controlPanel
            // 
            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeCheckBox);
            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeLabel);
            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeExampleLink);
            this.controlPanel.Controls.Add(this.allowSelectingOnlySubtreeTextBox);
            this.controlPanel.Controls.Add(this.disallowSelectingThisOUCheckBox);
            this.controlPanel.Controls.Add(this.disallowSelectingThisOULabel);
            this.controlPanel.Controls.Add(this.ldapFilterExampleLink);
            this.controlPanel.Controls.Add(this.displayObjectsFilterTextBox);
            this.controlPanel.Controls.Add(this.displayObjectsFilterLabel);
            this.controlPanel.Controls.Add(this.displayObjectsFilterCheckBox);
            this.controlPanel.Controls.Add(this.allowSelectingOnlyOUsCheckBox);
            this.controlPanel.Controls.Add(this.allowSelectingOnlyOUsLabel);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerExampleLink);
            this.controlPanel.Controls.Add(this.alwaysUseThisContainerLabel);
            this.controlPanel.Controls.Add(this.alwaysUseThisContainerCheckBox);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerTextBox);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerLabel);
            this.controlPanel.Controls.Add(this.selectSpecificADContainerCheckBox);
            this.controlPanel.Controls.Add(this.allowPendingDisplayLabel);
            this.controlPanel.Controls.Add(this.allowPendingDisplayCheckBox);
            this.controlPanel.Location = new Point(10, 0);
            this.controlPanel.Size = new Size(585, 469);
            // 
            // allowSelectingOnlySubtreeCheckBox
            // 
            this.allowSelectingOnlySubtreeCheckBox.AutoSize = true;
            this.allowSelectingOnlySubtreeCheckBox.Location = (Point)resources.GetObject("allowSelectingOnlySubtreeCheckBox.Location");
            this.allowSelectingOnlySubtreeCheckBox.Name = "allowSelectingOnlySubtreeCheckBox";
            this.allowSelectingOnlySubtreeCheckBox.Size = new Size(226, 17);
            this.allowSelectingOnlySubtreeCheckBox.TabIndex = 1;
            this.allowSelectingOnlySubtreeCheckBox.Text = resources.GetString("allowSelectingOnlySubtreeCheckBox.Text");
            this.allowSelectingOnlySubtreeCheckBox.UseVisualStyleBackColor = true;
            this.allowSelectingOnlySubtreeCheckBox.Click += new EventHandler(this.updateControlsEvent);
            // 
            // allowSelectingOnlySubtreeLabel
            // 
            this.allowSelectingOnlySubtreeLabel.AutoSize = true;
            this.allowSelectingOnlySubtreeLabel.Location = (Point)resources.GetObject("allowSelectingOnlySubtreeLabel.Location");
            this.allowSelectingOnlySubtreeLabel.Name = "allowSelectingOnlySubtreeLabel";
            this.allowSelectingOnlySubtreeLabel.Size = new Size(44, 13);
            this.allowSelectingOnlySubtreeLabel.Text = resources.GetString("allowSelectingOnlySubtreeLabel.Text");
            // 
            // allowSelectingOnlySubtreeTextBox
            // 
            this.allowSelectingOnlySubtreeTextBox.Location = (Point)resources.GetObject("allowSelectingOnlySubtreeTextBox.Location");
            this.allowSelectingOnlySubtreeTextBox.Name = "allowSelectingOnlySubtreeTextBox";
            this.allowSelectingOnlySubtreeTextBox.Size = (Size)resources.GetObject("allowSelectingOnlySubtreeTextBox.Size");
            this.allowSelectingOnlySubtreeTextBox.TabIndex = 2;
            // 
            // allowSelectingOnlySubtreeExampleLink
            // 
            this.allowSelectingOnlySubtreeExampleLink.DialogSize = (Size)resources.GetObject("containerDN.Size");
            this.allowSelectingOnlySubtreeExampleLink.HtmlResource = resources.GetString("containerDN.Html");
            this.allowSelectingOnlySubtreeExampleLink.Location = (Point)resources.GetObject("allowSelectingOnlySubtreeExampleLink.Location");
            this.allowSelectingOnlySubtreeExampleLink.Name = "allowSelectingOnlySubtreeExampleLink";
            this.allowSelectingOnlySubtreeExampleLink.Size = (Size)resources.GetObject("allowSelectingOnlySubtreeExampleLink.Size");
            this.allowSelectingOnlySubtreeExampleLink.TabIndex = 3;
            // 
            // disallowSelectingThisOUCheckBox
            // 
            this.disallowSelectingThisOUCheckBox.AutoSize = true;
            this.disallowSelectingThisOUCheckBox.Location = (Point)resources.GetObject("disallowSelectingThisOUCheckBox.Location");
            this.disallowSelectingThisOUCheckBox.Name = "disallowSelectingThisOUCheckBox";
            this.disallowSelectingThisOUCheckBox.Size = new Size(226, 17);
            this.disallowSelectingThisOUCheckBox.TabIndex = 4;
            this.disallowSelectingThisOUCheckBox.Text = resources.GetString("disallowSelectingThisOUCheckBox.Text");
            this.disallowSelectingThisOUCheckBox.UseVisualStyleBackColor = true;
            this.disallowSelectingThisOUCheckBox.Click += new EventHandler(this.updateControlsEvent);
            // 
            // disallowSelectingThisOULabel
            // 
            this.disallowSelectingThisOULabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.disallowSelectingThisOULabel.Location = (Point)resources.GetObject("disallowSelectingThisOULabel.Location");
            this.disallowSelectingThisOULabel.Name = "disallowSelectingThisOULabel";
            this.disallowSelectingThisOULabel.Size = (Size)resources.GetObject("disallowSelectingThisOULabel.Size");
            this.disallowSelectingThisOULabel.Text = resources.GetString("disallowSelectingThisOULabel.Text");
            // 
            // selectSpecificADContainerCheckBox
            // 
            this.selectSpecificADContainerCheckBox.AutoSize = true;
            this.selectSpecificADContainerCheckBox.Location = (Point)resources.GetObject("selectSpecificADContainerCheckBox.Location");
            this.selectSpecificADContainerCheckBox.Name = "selectSpecificADContainerCheckBox";
            this.selectSpecificADContainerCheckBox.Size = new Size(226, 17);
            this.selectSpecificADContainerCheckBox.TabIndex = 5;
            this.selectSpecificADContainerCheckBox.Text = resources.GetString("selectSpecificADContainerCheckBox.Text");
            this.selectSpecificADContainerCheckBox.UseVisualStyleBackColor = true;
            this.selectSpecificADContainerCheckBox.Click += new EventHandler(this.updateControlsEvent);
            // 
            // selectSpecificADContainerLabel
            // 
            this.selectSpecificADContainerLabel.AutoSize = true;
            this.selectSpecificADContainerLabel.Location = (Point)resources.GetObject("selectSpecificADContainerLabel.Location");
            this.selectSpecificADContainerLabel.Name = "selectSpecificADContainerLabel";
            this.selectSpecificADContainerLabel.Size = (Size)resources.GetObject("selectSpecificADContainerLabel.Size");
            this.selectSpecificADContainerLabel.Text = resources.GetString("selectSpecificADContainerLabel.Text");
            // 
            // selectSpecificADContainerTextBox
            // 
            this.selectSpecificADContainerTextBox.Location = (Point)resources.GetObject("selectSpecificADContainerTextBox.Location");
            this.selectSpecificADContainerTextBox.Name = "selectSpecificADContainerTextBox";
            this.selectSpecificADContainerTextBox.Size = (Size)resources.GetObject("selectSpecificADContainerTextBox.Size");
            this.selectSpecificADContainerTextBox.TabIndex = 6;
            // 
            // selectSpecificADContainerExampleLink
            // 
            this.selectSpecificADContainerExampleLink.DialogSize = (Size)resources.GetObject("defaultContainerDN.Size");
            this.selectSpecificADContainerExampleLink.HtmlResource = resources.GetString("defaultContainerDN.Html");
            this.selectSpecificADContainerExampleLink.Location = (Point)resources.GetObject("selectSpecificADContainerExampleLink.Location");
            this.selectSpecificADContainerExampleLink.Name = "selectSpecificADContainerExampleLink";
            this.selectSpecificADContainerExampleLink.Size = (Size)resources.GetObject("selectSpecificADContainerExampleLink.Size");
            this.selectSpecificADContainerExampleLink.TabIndex = 7;
            // 
            // alwaysUseThisContainerCheckBox
            // 
            this.alwaysUseThisContainerCheckBox.AutoSize = true;
            this.alwaysUseThisContainerCheckBox.Location = (Point)resources.GetObject("alwaysUseThisContainerCheckBox.Location");
            this.alwaysUseThisContainerCheckBox.Name = "alwaysUseThisContainerCheckBox";
            this.alwaysUseThisContainerCheckBox.Size = new Size(200, 17);
            this.alwaysUseThisContainerCheckBox.TabIndex = 8;
            this.alwaysUseThisContainerCheckBox.Text = resources.GetString("alwaysUseThisContainerCheckBox.Text");
            this.alwaysUseThisContainerCheckBox.UseVisualStyleBackColor = true;
            this.alwaysUseThisContainerCheckBox.Click += new EventHandler(this.updateControlsEvent);
            // 
            // alwaysUseThisContainerLabel
            // 
            this.alwaysUseThisContainerLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.alwaysUseThisContainerLabel.Location = (Point)resources.GetObject("alwaysUseThisContainerLabel.Location");
            this.alwaysUseThisContainerLabel.Name = "alwaysUseThisContainerLabel";
            this.alwaysUseThisContainerLabel.Size = new Size(450, 42);
            this.alwaysUseThisContainerLabel.Text = resources.GetString("alwaysUseThisContainerLabel.Text");
            // 
            // allowSelectingOnlyOUsCheckBox
            // 
            this.allowSelectingOnlyOUsCheckBox.AutoSize = true;
            this.allowSelectingOnlyOUsCheckBox.Location = (Point)resources.GetObject("allowSelectingOnlyOUsCheckBox.Location");
            this.allowSelectingOnlyOUsCheckBox.Name = "allowSelectingOnlyOUsCheckBox";
            this.allowSelectingOnlyOUsCheckBox.Size = new Size(226, 17);
            this.allowSelectingOnlyOUsCheckBox.TabIndex = 9;
            this.allowSelectingOnlyOUsCheckBox.Text = resources.GetString("allowSelectingOnlyOUsCheckBox.Text");
            this.allowSelectingOnlyOUsCheckBox.UseVisualStyleBackColor = true;
            // 
            // allowSelectingOnlyOUsLabel
            // 
            this.allowSelectingOnlyOUsLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.allowSelectingOnlyOUsLabel.Location = (Point)resources.GetObject("allowSelectingOnlyOUsLabel.Location");
            this.allowSelectingOnlyOUsLabel.Name = "allowSelectingOnlyOUsLabel";
            this.allowSelectingOnlyOUsLabel.Size = (Size)resources.GetObject("allowSelectingOnlyOUsLabel.Size");
            this.allowSelectingOnlyOUsLabel.Text = resources.GetString("allowSelectingOnlyOUsLabel.Text");
            // 
            // displayObjectsFilterCheckBox
            // 
            this.displayObjectsFilterCheckBox.Location = (Point)resources.GetObject("displayObjectsFilterCheckBox.Location");
            this.displayObjectsFilterCheckBox.Name = "displayObjectsFilterCheckBox";
            this.displayObjectsFilterCheckBox.Size = (Size)resources.GetObject("displayObjectsFilterCheckBox.Size");
            this.displayObjectsFilterCheckBox.TabIndex = 10;
            this.displayObjectsFilterCheckBox.Text = resources.GetString("displayObjectsFilterCheckBox.Text");
            this.displayObjectsFilterCheckBox.UseVisualStyleBackColor = true;
            this.displayObjectsFilterCheckBox.CheckAlign = ContentAlignment.TopLeft;
            this.displayObjectsFilterCheckBox.Click += new EventHandler(this.updateControlsEvent);
            // 
            // displayObjectsFilterLabel
            // 
            this.displayObjectsFilterLabel.AutoSize = true;
            this.displayObjectsFilterLabel.Location = (Point)resources.GetObject("displayObjectsFilterLabel.Location");
            this.displayObjectsFilterLabel.Name = "displayObjectsFilterLabel";
            this.displayObjectsFilterLabel.Size = new Size(35, 13);
            this.displayObjectsFilterLabel.Text = resources.GetString("displayObjectsFilterLabel.Text");
            // 
            // displayObjectsFilterTextBox
            // 
            this.displayObjectsFilterTextBox.Location = (Point)resources.GetObject("displayObjectsFilterTextBox.Location");
            this.displayObjectsFilterTextBox.Name = "displayObjectsFilterTextBox";
            this.displayObjectsFilterTextBox.Size = (Size)resources.GetObject("displayObjectsFilterTextBox.Size");
            this.displayObjectsFilterTextBox.TabIndex = 11;
            // 
            // ldapFilterExampleLink
            // 
            this.ldapFilterExampleLink.DialogSize = (Size)resources.GetObject("ldapFilterExampleLink.DialogSize");
            this.ldapFilterExampleLink.HtmlResource = resources.GetString("ldapFilterExampleLink.Html");
            this.ldapFilterExampleLink.Location = (Point)resources.GetObject("ldapFilterExampleLink.Location");
            this.ldapFilterExampleLink.Name = "ldapFilterExampleLink";
            this.ldapFilterExampleLink.Size = (Size)resources.GetObject("ldapFilterExampleLink.Size");
            this.ldapFilterExampleLink.TabIndex = 12;
            this.ldapFilterExampleLink.TextAlign = ContentAlignment.TopLeft;
            // 
            // allowPendingDisplayCheckBox
            // 
            this.allowPendingDisplayCheckBox.AutoSize = true;
            this.allowPendingDisplayCheckBox.Location = (Point)resources.GetObject("allowPendingDisplayCheckBox.Location");
            this.allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
            this.allowPendingDisplayCheckBox.Size = (Size)resources.GetObject("allowPendingDisplayCheckBox.Size");
            this.allowPendingDisplayCheckBox.TabIndex = 13;
            this.allowPendingDisplayCheckBox.Text = resources.GetString("allowPendingDisplayCheckBox.Text");
            this.allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;
            // 
            // allowPendingDisplayLabel
            // 
            this.allowPendingDisplayLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.allowPendingDisplayLabel.Location = (Point)resources.GetObject("allowPendingDisplayLabel.Location");
            this.allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
            this.allowPendingDisplayLabel.AutoSize = false;
            this.allowPendingDisplayLabel.Size = (Size)resources.GetObject("allowPendingDisplayLabel.Size");
            this.allowPendingDisplayLabel.Text = resources.GetString("allowPendingDisplayLabel.Text");
            // 
            // TargetContainerSelectionPage
            // 
            this.ClientSize = new Size(605, 520);
            this.Controls.Add(this.controlPanel);
            this.Name = "TargetContainerSelectionPage";
            this.Text = resources.GetString("tabTitle");
            this.Controls.SetChildIndex(this.controlPanel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
