namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    sealed internal class MoveMboxObjectSelectionPagePane : Daldalio.Adaxes.WinForms.Common.Wizard.WizardPaneControl, Daldalio.Adaxes.WinForms.Common.Wizard.IWizardPage
    {
        private IHomePageActionWizard wizard;
        private System.ComponentModel.IContainer components;

        #region Vars
        private System.Windows.Forms.RadioButton performOnCurrentUserRadioButton;
        private System.Windows.Forms.RadioButton viewSpecificADObjectRadioButton;
        private System.Windows.Forms.RadioButton performOnSelectedADObjectsRadioButton;
        private System.Windows.Forms.CheckBox allowSelectingLocatedUnderOnlyCheckBox;
        private System.Windows.Forms.Panel viewSpecificADObjectPanel;
        private Controls.TextBoxWithDnValueRef viewSpecificADObjectTextBox;
        private System.Windows.Forms.Label viewSpecificADObjectLabel;
        private System.Windows.Forms.GroupBox performOnSelectedADObjectsGroupBox;
        private System.Windows.Forms.Panel performOnSelectedADObjectsPanel;
        private System.Windows.Forms.Panel allowSelectingLocatedUnderOnlyPanel;
        private Controls.TextBoxWithDnValueRef specificOUTextBox;
        private System.Windows.Forms.Label specificOULabel;
        private System.Windows.Forms.Label allowPendingDisplayLabel;
        private System.Windows.Forms.CheckBox allowPendingDisplayCheckBox;
        private System.Windows.Forms.Panel allowSelectingObjectsMatchingFilterPanel;
        private Controls.TextBoxWithValueRef specificLDAPFilterTextBox;
        private System.Windows.Forms.Label specificLDAPFilterLabel;
        private System.Windows.Forms.CheckBox allowSelectingObjectsMatchingFilterCheckBox;
        private Controls.ViewExamplesLinkButton specificOUExamplesLinkButton;
        private Controls.ViewExamplesLinkButton viewSpecificADObjectExamplesLinkButton;
        private System.Windows.Forms.CheckBox allowMultipeSelectionCheckBox;
        private System.Windows.Forms.Label allowMultipeSelectionLabel;
        private System.Windows.Forms.Label performOnCurrentUserLabel;
        private System.Windows.Forms.ToolTip toolTip;
        private Controls.ViewExamplesLinkButton viewExamplesLinkButton1;
        #endregion

        #region Title and Subtitle



        /// <summary>
        /// Returns the page title.
        /// </summary>
        public string Title
        {
            get
            {
                return base.PageTitle;
            }
        }



        /// <summary>
        /// Returns the page subtitle.
        /// </summary>
        public string Subtitle
        {
            get
            {
                return base.PageSubtitle;
            }
        }



        #endregion


        /// <summary>
        /// Creates a new <see cref="MoveMboxObjectSelectionPagePane"/> instance.
        /// </summary>
        public MoveMboxObjectSelectionPagePane()
        {
            InitializeComponent();
        }



         #region Event controller

        private void UpdateControlsEvent(object sender, System.EventArgs e)
        {
            this.UpdateControls();
        }
        #endregion


        #region IHPWizardPage Implementation



        /// <summary>
        /// Reads or writes data to the wizard data object from or to
        /// the pane controls.
        /// </summary>
        /// <param name="fromControls">
        /// Indicates direction of data transfer.
        /// If true, read from controls, otherwise, write to controls.
        /// </param>
        public void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                //  the radio that was selected can be used to
                //  get which selction type is used
                if (performOnCurrentUserRadioButton.Checked)
                {
                    wizard.TargetSelectionType = Web.Configuration.Home.TargetObjectSelectionType.SelectSelf;
                }

                if (viewSpecificADObjectRadioButton.Checked)
                {
                    wizard.TargetSelectionType = Web.Configuration.Home.TargetObjectSelectionType.SelectSpecificObject;
                }

                if (performOnSelectedADObjectsRadioButton.Checked)
                {
                    wizard.TargetSelectionType = Web.Configuration.Home.TargetObjectSelectionType.AllowUserSelectObject;
                }

                // this parameter applies to the Specific selection type
                this.wizard.TargetObjectSpecificDN = this.viewSpecificADObjectTextBox.Text;

                // this parameter applies to the last selection type (All Visible)
                this.wizard.AllowMultipleSelection = this.allowMultipeSelectionCheckBox.Checked;
                this.wizard.AllowSelectingUnderSpecificObjectOnly = this.allowSelectingLocatedUnderOnlyCheckBox.Checked;
                this.wizard.TargetObjectBaseContainerDn = this.specificOUTextBox.Text;
                
                this.wizard.AllowSelectingObjectsOfSpecificTypesOnly = false;
                this.wizard.AllowedObjectTypes.Clear();
                this.wizard.AllowSelectingObjectsMatchingFilterOnly = this.allowSelectingObjectsMatchingFilterCheckBox.Checked;
                this.wizard.TargetObjectSelectionFilter = this.specificLDAPFilterTextBox.Text;

                // invert the value since we talk about allow and the object has about
                // don't display ...
                this.wizard.TargetObjectAutoStartSearch = !this.allowPendingDisplayCheckBox.Checked;
            }

            else
            {
                switch (wizard.TargetSelectionType)
                {
                    case Web.Configuration.Home.TargetObjectSelectionType.SelectSelf:
                        this.performOnCurrentUserRadioButton.Checked = true;
                        break;
                    case Web.Configuration.Home.TargetObjectSelectionType.SelectSpecificObject:
                        this.viewSpecificADObjectRadioButton.Checked = true;
                        break;
                    case Web.Configuration.Home.TargetObjectSelectionType.AllowUserSelectObject:
                        this.performOnSelectedADObjectsRadioButton.Checked = true;
                        break;
                    default:
                        throw new System.InvalidOperationException("Invalid state");
                }


                this.viewSpecificADObjectTextBox.Configure(Configuration.Forms.Dialogs.SearchDn.Config.TargetObjectDnMoveMbox(this.wizard.ConfigurationType), this.wizard.GetValRefObjectTypes(), this.viewSpecificADObjectExamplesLinkButton);
                this.specificOUTextBox.Configure(Configuration.Forms.Dialogs.SearchDn.Config.ContainerDn(this.wizard.ConfigurationType), this.wizard.GetValRefObjectTypes(), this.specificOUExamplesLinkButton);
                this.specificLDAPFilterTextBox.ConfigureAsSingleLine(Utils.Extensions.AdmServiceExtensions.GetSchemaOrDefault(this.wizard.AdmService), this.wizard.GetValRefObjectTypes());


                this.viewSpecificADObjectTextBox.Text = wizard.TargetObjectSpecificDN;
                this.allowMultipeSelectionCheckBox.Checked = wizard.AllowMultipleSelection;
                this.allowSelectingLocatedUnderOnlyCheckBox.Checked = wizard.AllowSelectingUnderSpecificObjectOnly;
                this.specificOUTextBox.Text = this.wizard.TargetObjectBaseContainerDn;
                this.allowSelectingObjectsMatchingFilterCheckBox.Checked = wizard.AllowSelectingObjectsMatchingFilterOnly;
                this.specificLDAPFilterTextBox.Text = this.wizard.TargetObjectSelectionFilter;

                this.allowPendingDisplayCheckBox.Checked = !this.wizard.TargetObjectAutoStartSearch;

                UpdateControls();
            }
        }


        /// <summary>
        /// Validates user data entered when the user attempts to proceed
        /// to a next page or save and close the wizard. Called before
        /// <see cref="UpdateData">UpdateData(true)</see>.
        /// </summary>
        /// <returns>
        /// <c>True</c> to continue; otherwise, <c>false</c>.
        /// </returns>
        public bool ValidateData()
        {
            if (performOnCurrentUserRadioButton.Checked)
            {
                return true;
            }
            else if (viewSpecificADObjectRadioButton.Checked)
            {             
                // validate value refs
            string dn = viewSpecificADObjectTextBox.EditBox.Text.Trim();
            int errPos = Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
            if (errPos > -1)
                {
                    Adaxes.WinForms.Common.Utils.BalloonHelper.Show(toolTip,
                        viewSpecificADObjectTextBox.EditBox,
                    System.Windows.Forms.ToolTipIcon.Error,
                        Resources.Strings.InvalidValueRefTitle,
                        Resources.Strings.InvalidValueRefText,
                                errPos
                    );
                    return false;
                }

                //  validate that a textbox has been specified
                if (!Utils.DNEditorValidator.Validate(viewSpecificADObjectTextBox.EditBox, this.components,Resources.Strings.UnspecifiedObjectDNMessage))
                    return false;
            }
            else if (performOnSelectedADObjectsRadioButton.Checked)
            {
                //  check the textboxes
                if (allowSelectingLocatedUnderOnlyCheckBox.Checked)
                {
                    // validate value refs
            string dn = specificOUTextBox.EditBox.Text.Trim();
            int errPos = Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
            if (errPos > -1)
                {
                    Adaxes.WinForms.Common.Utils.BalloonHelper.Show(toolTip,
                        specificOUTextBox.EditBox,
                    System.Windows.Forms.ToolTipIcon.Error,
                        Resources.Strings.InvalidValueRefTitle,
                        Resources.Strings.InvalidValueRefText,
                                errPos
                    );
                    return false;
                }

                //  validate that a textbox has been specified
                    if (!Utils.DNEditorValidator.Validate(specificOUTextBox.EditBox, this.components, Resources.Strings.UnspecifiedContainerDNMessage))
                        return false;
                }
                        
                if (allowSelectingObjectsMatchingFilterCheckBox.Checked)
                {
                    if (string.IsNullOrEmpty(specificLDAPFilterTextBox.Text.Trim()))
                    {
                        Adaxes.WinForms.Common.Utils.BalloonHelper.ShowBalloon(
                            specificLDAPFilterTextBox.EditBox,
                            this.components,
                            System.Windows.Forms.ToolTipIcon.Error,
                            Resources.Strings.UnspecifiedParameter,
                            Resources.Strings.UnspecifiedLDAPFilterMessage
                            );
                        return false;
                    }

                    // validate value refs
string dn = specificLDAPFilterTextBox.EditBox.Text.Trim();
            int errPos = Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
            if (errPos > -1)
            {
                Adaxes.WinForms.Common.Utils.BalloonHelper.Show(toolTip,
specificLDAPFilterTextBox.EditBox,
                    System.Windows.Forms.ToolTipIcon.Error,
                        Resources.Strings.InvalidValueRefTitle,
                        Resources.Strings.InvalidValueRefText,
                                errPos
                             );

                return false;
            }
        }
            }
            // everything's OK
            return true;
        }



        /// <summary>
        /// Implements <see cref="IWizardPage.OnNextPage(CancelEventArgs)"/>,
        /// invoked when user hits Next.
        /// </summary>
        /// <param name="e">See <see cref="IWizardPage.OnNextPage"/>.</param>
        public void OnNextPage(System.ComponentModel.CancelEventArgs e)
        {
        }



        /// <summary>
        /// Implements <see cref="IWizardPage.OnPrevPage"/>,
        /// invoked when user hits Back.
        /// </summary>
        /// <param name="e">See <see cref="IWizardPage.OnPrevPage"/>.</param>
        public void OnPrevPage(System.ComponentModel.CancelEventArgs e)
        {
        }



        /// <summary>
        /// Implements <see cref="IWizardPage.OnWizardFinish"/>,
        /// invoked when the wizard is completed.
        /// </summary>
        /// <param name="e">See <see cref="IWizardPage.OnWizardFinish"/>.</param>
        public void OnWizardFinish(System.ComponentModel.CancelEventArgs e)
        {
        }



        /// <summary>
        /// Invoked before this page is shown.
        /// </summary>
        /// <param name="e">
        /// A <see cref="CancelEventArgs"/> object containing the data needed
        /// to cancel this call.
        /// </param>
        public void OnBeforeShow(System.ComponentModel.CancelEventArgs e)
        {
        }

        public void SetData(Daldalio.Adaxes.WinForms.Common.Wizard.IWizard iWizard)
        {
            this.wizard = (IHomePageActionWizard)iWizard;
        }

        #endregion


        #region Private methods

        private void UpdateControls()
        {

            this.performOnCurrentUserRadioButton.Enabled = this.wizard.CanPerformOnCurrentUser();
            this.performOnCurrentUserLabel.Enabled = this.performOnCurrentUserRadioButton.Enabled && this.performOnCurrentUserRadioButton.Checked;

            this.performOnSelectedADObjectsPanel.Enabled = this.performOnSelectedADObjectsRadioButton.Checked;
            this.viewSpecificADObjectPanel.Enabled = this.viewSpecificADObjectRadioButton.Checked;

            bool isAllowSelectingLocatedUnderOnlySet = this.allowSelectingLocatedUnderOnlyCheckBox.Checked;
            this.allowSelectingLocatedUnderOnlyPanel.Enabled = isAllowSelectingLocatedUnderOnlySet;
            bool isAllowMultipleSelectionSet = this.wizard.CanPerformOnMultipleObjects();
            this.allowMultipeSelectionCheckBox.Enabled = isAllowMultipleSelectionSet;
            this.allowMultipeSelectionLabel.Enabled = isAllowMultipleSelectionSet;

            bool isAllowSelectingObjectsMatchingFilterSet = this.allowSelectingObjectsMatchingFilterCheckBox.Checked;
            this.allowSelectingObjectsMatchingFilterPanel.Enabled = isAllowSelectingObjectsMatchingFilterSet;

            WinForms.Common.Wizard.WizardButtons currentButtons = WinForms.Common.Wizard.WizardButtons.Next;

            if (HomePageActionType.MoveMailbox == this.wizard.ActionType)
                currentButtons |= Adaxes.WinForms.Common.Wizard.WizardButtons.Back;
            else
                currentButtons |= Adaxes.WinForms.Common.Wizard.WizardButtons.None;


            this.wizard.SetWizardButtons((int)currentButtons);
        }
        #endregion







        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveMboxObjectSelectionPagePane));
            this.performOnCurrentUserRadioButton = new System.Windows.Forms.RadioButton();
            this.viewSpecificADObjectRadioButton = new System.Windows.Forms.RadioButton();
            this.performOnSelectedADObjectsRadioButton = new System.Windows.Forms.RadioButton();
            this.viewSpecificADObjectPanel = new System.Windows.Forms.Panel();
            this.viewSpecificADObjectExamplesLinkButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.viewSpecificADObjectTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithDnValueRef(this.components);
            this.viewSpecificADObjectLabel = new System.Windows.Forms.Label();
            this.allowSelectingLocatedUnderOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.performOnSelectedADObjectsGroupBox = new System.Windows.Forms.GroupBox();
            this.performOnSelectedADObjectsPanel = new System.Windows.Forms.Panel();
            this.allowMultipeSelectionLabel = new System.Windows.Forms.Label();
            this.allowMultipeSelectionCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingObjectsMatchingFilterCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingLocatedUnderOnlyPanel = new System.Windows.Forms.Panel();
            this.specificOUExamplesLinkButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.specificOUTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithDnValueRef(this.components);
            this.specificOULabel = new System.Windows.Forms.Label();
            this.allowPendingDisplayLabel = new System.Windows.Forms.Label();
            this.allowPendingDisplayCheckBox = new System.Windows.Forms.CheckBox();
            this.allowSelectingObjectsMatchingFilterPanel = new System.Windows.Forms.Panel();
            this.viewExamplesLinkButton1 = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ViewExamplesLinkButton();
            this.specificLDAPFilterTextBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.TextBoxWithValueRef(this.components);
            this.specificLDAPFilterLabel = new System.Windows.Forms.Label();
            this.performOnCurrentUserLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.viewSpecificADObjectPanel.SuspendLayout();
            this.performOnSelectedADObjectsGroupBox.SuspendLayout();
            this.performOnSelectedADObjectsPanel.SuspendLayout();
            this.allowSelectingLocatedUnderOnlyPanel.SuspendLayout();
            this.allowSelectingObjectsMatchingFilterPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // performOnCurrentUserRadioButton
            // 
            resources.ApplyResources(this.performOnCurrentUserRadioButton, "performOnCurrentUserRadioButton");
            this.performOnCurrentUserRadioButton.Name = "performOnCurrentUserRadioButton";
            this.performOnCurrentUserRadioButton.TabStop = true;
            this.toolTip.SetToolTip(this.performOnCurrentUserRadioButton, resources.GetString("performOnCurrentUserRadioButton.ToolTip"));
            this.performOnCurrentUserRadioButton.UseVisualStyleBackColor = true;
            this.performOnCurrentUserRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // viewSpecificADObjectRadioButton
            // 
            resources.ApplyResources(this.viewSpecificADObjectRadioButton, "viewSpecificADObjectRadioButton");
            this.viewSpecificADObjectRadioButton.Name = "viewSpecificADObjectRadioButton";
            this.viewSpecificADObjectRadioButton.TabStop = true;
            this.toolTip.SetToolTip(this.viewSpecificADObjectRadioButton, resources.GetString("viewSpecificADObjectRadioButton.ToolTip"));
            this.viewSpecificADObjectRadioButton.UseVisualStyleBackColor = true;
            this.viewSpecificADObjectRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // performOnSelectedADObjectsRadioButton
            // 
            resources.ApplyResources(this.performOnSelectedADObjectsRadioButton, "performOnSelectedADObjectsRadioButton");
            this.performOnSelectedADObjectsRadioButton.Name = "performOnSelectedADObjectsRadioButton";
            this.performOnSelectedADObjectsRadioButton.TabStop = true;
            this.toolTip.SetToolTip(this.performOnSelectedADObjectsRadioButton, resources.GetString("performOnSelectedADObjectsRadioButton.ToolTip"));
            this.performOnSelectedADObjectsRadioButton.UseVisualStyleBackColor = true;
            this.performOnSelectedADObjectsRadioButton.Click += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // viewSpecificADObjectPanel
            // 
            resources.ApplyResources(this.viewSpecificADObjectPanel, "viewSpecificADObjectPanel");
            this.viewSpecificADObjectPanel.Controls.Add(this.viewSpecificADObjectExamplesLinkButton);
            this.viewSpecificADObjectPanel.Controls.Add(this.viewSpecificADObjectTextBox);
            this.viewSpecificADObjectPanel.Controls.Add(this.viewSpecificADObjectLabel);
            this.viewSpecificADObjectPanel.Name = "viewSpecificADObjectPanel";
            this.toolTip.SetToolTip(this.viewSpecificADObjectPanel, resources.GetString("viewSpecificADObjectPanel.ToolTip"));
            // 
            // viewSpecificADObjectExamplesLinkButton
            // 
            resources.ApplyResources(this.viewSpecificADObjectExamplesLinkButton, "viewSpecificADObjectExamplesLinkButton");
            this.viewSpecificADObjectExamplesLinkButton.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
            this.viewSpecificADObjectExamplesLinkButton.Name = "viewSpecificADObjectExamplesLinkButton";
            this.viewSpecificADObjectExamplesLinkButton.TabStop = true;
            this.toolTip.SetToolTip(this.viewSpecificADObjectExamplesLinkButton, resources.GetString("viewSpecificADObjectExamplesLinkButton.ToolTip"));
            // 
            // viewSpecificADObjectTextBox
            // 
            resources.ApplyResources(this.viewSpecificADObjectTextBox, "viewSpecificADObjectTextBox");
            this.viewSpecificADObjectTextBox.Name = "viewSpecificADObjectTextBox";
            this.viewSpecificADObjectTextBox.ServiceSchema = null;
            this.toolTip.SetToolTip(this.viewSpecificADObjectTextBox, resources.GetString("viewSpecificADObjectTextBox.ToolTip"));
            // 
            // viewSpecificADObjectLabel
            // 
            resources.ApplyResources(this.viewSpecificADObjectLabel, "viewSpecificADObjectLabel");
            this.viewSpecificADObjectLabel.Name = "viewSpecificADObjectLabel";
            this.toolTip.SetToolTip(this.viewSpecificADObjectLabel, resources.GetString("viewSpecificADObjectLabel.ToolTip"));
            // 
            // allowSelectingLocatedUnderOnlyCheckBox
            // 
            resources.ApplyResources(this.allowSelectingLocatedUnderOnlyCheckBox, "allowSelectingLocatedUnderOnlyCheckBox");
            this.allowSelectingLocatedUnderOnlyCheckBox.Name = "allowSelectingLocatedUnderOnlyCheckBox";
            this.toolTip.SetToolTip(this.allowSelectingLocatedUnderOnlyCheckBox, resources.GetString("allowSelectingLocatedUnderOnlyCheckBox.ToolTip"));
            this.allowSelectingLocatedUnderOnlyCheckBox.UseVisualStyleBackColor = true;
            this.allowSelectingLocatedUnderOnlyCheckBox.Click += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // performOnSelectedADObjectsGroupBox
            // 
            resources.ApplyResources(this.performOnSelectedADObjectsGroupBox, "performOnSelectedADObjectsGroupBox");
            this.performOnSelectedADObjectsGroupBox.Controls.Add(this.performOnSelectedADObjectsPanel);
            this.performOnSelectedADObjectsGroupBox.Name = "performOnSelectedADObjectsGroupBox";
            this.performOnSelectedADObjectsGroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.performOnSelectedADObjectsGroupBox, resources.GetString("performOnSelectedADObjectsGroupBox.ToolTip"));
            // 
            // performOnSelectedADObjectsPanel
            // 
            resources.ApplyResources(this.performOnSelectedADObjectsPanel, "performOnSelectedADObjectsPanel");
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowMultipeSelectionLabel);
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowMultipeSelectionCheckBox);
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingObjectsMatchingFilterCheckBox);
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingLocatedUnderOnlyCheckBox);
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingLocatedUnderOnlyPanel);
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowPendingDisplayLabel);
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowPendingDisplayCheckBox);
            this.performOnSelectedADObjectsPanel.Controls.Add(this.allowSelectingObjectsMatchingFilterPanel);
            this.performOnSelectedADObjectsPanel.Name = "performOnSelectedADObjectsPanel";
            this.toolTip.SetToolTip(this.performOnSelectedADObjectsPanel, resources.GetString("performOnSelectedADObjectsPanel.ToolTip"));
            // 
            // allowMultipeSelectionLabel
            // 
            resources.ApplyResources(this.allowMultipeSelectionLabel, "allowMultipeSelectionLabel");
            this.allowMultipeSelectionLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.allowMultipeSelectionLabel.Name = "allowMultipeSelectionLabel";
            this.toolTip.SetToolTip(this.allowMultipeSelectionLabel, resources.GetString("allowMultipeSelectionLabel.ToolTip"));
            // 
            // allowMultipeSelectionCheckBox
            // 
            resources.ApplyResources(this.allowMultipeSelectionCheckBox, "allowMultipeSelectionCheckBox");
            this.allowMultipeSelectionCheckBox.Name = "allowMultipeSelectionCheckBox";
            this.toolTip.SetToolTip(this.allowMultipeSelectionCheckBox, resources.GetString("allowMultipeSelectionCheckBox.ToolTip"));
            this.allowMultipeSelectionCheckBox.UseVisualStyleBackColor = true;
            // 
            // allowSelectingObjectsMatchingFilterCheckBox
            // 
            resources.ApplyResources(this.allowSelectingObjectsMatchingFilterCheckBox, "allowSelectingObjectsMatchingFilterCheckBox");
            this.allowSelectingObjectsMatchingFilterCheckBox.Name = "allowSelectingObjectsMatchingFilterCheckBox";
            this.toolTip.SetToolTip(this.allowSelectingObjectsMatchingFilterCheckBox, resources.GetString("allowSelectingObjectsMatchingFilterCheckBox.ToolTip"));
            this.allowSelectingObjectsMatchingFilterCheckBox.UseVisualStyleBackColor = true;
            this.allowSelectingObjectsMatchingFilterCheckBox.Click += new System.EventHandler(this.UpdateControlsEvent);
            // 
            // allowSelectingLocatedUnderOnlyPanel
            // 
            resources.ApplyResources(this.allowSelectingLocatedUnderOnlyPanel, "allowSelectingLocatedUnderOnlyPanel");
            this.allowSelectingLocatedUnderOnlyPanel.Controls.Add(this.specificOUExamplesLinkButton);
            this.allowSelectingLocatedUnderOnlyPanel.Controls.Add(this.specificOUTextBox);
            this.allowSelectingLocatedUnderOnlyPanel.Controls.Add(this.specificOULabel);
            this.allowSelectingLocatedUnderOnlyPanel.Name = "allowSelectingLocatedUnderOnlyPanel";
            this.toolTip.SetToolTip(this.allowSelectingLocatedUnderOnlyPanel, resources.GetString("allowSelectingLocatedUnderOnlyPanel.ToolTip"));
            // 
            // specificOUExamplesLinkButton
            // 
            resources.ApplyResources(this.specificOUExamplesLinkButton, "specificOUExamplesLinkButton");
            this.specificOUExamplesLinkButton.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
            this.specificOUExamplesLinkButton.Name = "specificOUExamplesLinkButton";
            this.specificOUExamplesLinkButton.TabStop = true;
            this.toolTip.SetToolTip(this.specificOUExamplesLinkButton, resources.GetString("specificOUExamplesLinkButton.ToolTip"));
            // 
            // specificOUTextBox
            // 
            resources.ApplyResources(this.specificOUTextBox, "specificOUTextBox");
            this.specificOUTextBox.Name = "specificOUTextBox";
            this.specificOUTextBox.ServiceSchema = null;
            this.toolTip.SetToolTip(this.specificOUTextBox, resources.GetString("specificOUTextBox.ToolTip"));
            // 
            // specificOULabel
            // 
            resources.ApplyResources(this.specificOULabel, "specificOULabel");
            this.specificOULabel.Name = "specificOULabel";
            this.toolTip.SetToolTip(this.specificOULabel, resources.GetString("specificOULabel.ToolTip"));
            // 
            // allowPendingDisplayLabel
            // 
            resources.ApplyResources(this.allowPendingDisplayLabel, "allowPendingDisplayLabel");
            this.allowPendingDisplayLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.allowPendingDisplayLabel.Name = "allowPendingDisplayLabel";
            this.toolTip.SetToolTip(this.allowPendingDisplayLabel, resources.GetString("allowPendingDisplayLabel.ToolTip"));
            // 
            // allowPendingDisplayCheckBox
            // 
            resources.ApplyResources(this.allowPendingDisplayCheckBox, "allowPendingDisplayCheckBox");
            this.allowPendingDisplayCheckBox.Name = "allowPendingDisplayCheckBox";
            this.toolTip.SetToolTip(this.allowPendingDisplayCheckBox, resources.GetString("allowPendingDisplayCheckBox.ToolTip"));
            this.allowPendingDisplayCheckBox.UseVisualStyleBackColor = true;
            // 
            // allowSelectingObjectsMatchingFilterPanel
            // 
            resources.ApplyResources(this.allowSelectingObjectsMatchingFilterPanel, "allowSelectingObjectsMatchingFilterPanel");
            this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.viewExamplesLinkButton1);
            this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterTextBox);
            this.allowSelectingObjectsMatchingFilterPanel.Controls.Add(this.specificLDAPFilterLabel);
            this.allowSelectingObjectsMatchingFilterPanel.Name = "allowSelectingObjectsMatchingFilterPanel";
            this.toolTip.SetToolTip(this.allowSelectingObjectsMatchingFilterPanel, resources.GetString("allowSelectingObjectsMatchingFilterPanel.ToolTip"));
            // 
            // viewExamplesLinkButton1
            // 
            resources.ApplyResources(this.viewExamplesLinkButton1, "viewExamplesLinkButton1");
            this.viewExamplesLinkButton1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(139)))), ((int)(((byte)(203)))));
            this.viewExamplesLinkButton1.Name = "viewExamplesLinkButton1";
            this.viewExamplesLinkButton1.TabStop = true;
            this.toolTip.SetToolTip(this.viewExamplesLinkButton1, resources.GetString("viewExamplesLinkButton1.ToolTip"));
            // 
            // specificLDAPFilterTextBox
            // 
            resources.ApplyResources(this.specificLDAPFilterTextBox, "specificLDAPFilterTextBox");
            this.specificLDAPFilterTextBox.Name = "specificLDAPFilterTextBox";
            this.specificLDAPFilterTextBox.ServiceSchema = null;
            this.toolTip.SetToolTip(this.specificLDAPFilterTextBox, resources.GetString("specificLDAPFilterTextBox.ToolTip"));
            // 
            // specificLDAPFilterLabel
            // 
            resources.ApplyResources(this.specificLDAPFilterLabel, "specificLDAPFilterLabel");
            this.specificLDAPFilterLabel.Name = "specificLDAPFilterLabel";
            this.toolTip.SetToolTip(this.specificLDAPFilterLabel, resources.GetString("specificLDAPFilterLabel.ToolTip"));
            // 
            // performOnCurrentUserLabel
            // 
            resources.ApplyResources(this.performOnCurrentUserLabel, "performOnCurrentUserLabel");
            this.performOnCurrentUserLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.performOnCurrentUserLabel.Name = "performOnCurrentUserLabel";
            this.toolTip.SetToolTip(this.performOnCurrentUserLabel, resources.GetString("performOnCurrentUserLabel.ToolTip"));
            // 
            // MoveMboxObjectSelectionPagePane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.performOnCurrentUserLabel);
            this.Controls.Add(this.performOnSelectedADObjectsRadioButton);
            this.Controls.Add(this.performOnSelectedADObjectsGroupBox);
            this.Controls.Add(this.viewSpecificADObjectRadioButton);
            this.Controls.Add(this.performOnCurrentUserRadioButton);
            this.Controls.Add(this.viewSpecificADObjectPanel);
            this.Name = "MoveMboxObjectSelectionPagePane";
            this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.viewSpecificADObjectPanel.ResumeLayout(false);
            this.viewSpecificADObjectPanel.PerformLayout();
            this.performOnSelectedADObjectsGroupBox.ResumeLayout(false);
            this.performOnSelectedADObjectsPanel.ResumeLayout(false);
            this.performOnSelectedADObjectsPanel.PerformLayout();
            this.allowSelectingLocatedUnderOnlyPanel.ResumeLayout(false);
            this.allowSelectingLocatedUnderOnlyPanel.PerformLayout();
            this.allowSelectingObjectsMatchingFilterPanel.ResumeLayout(false);
            this.allowSelectingObjectsMatchingFilterPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
