/*
 * Builds the mailbox usage section of an Exchange parameters editor from two nested script
 * controls: one edits the three storage quota sizes and one edits deleted item retention. The
 * outer control creates a titled panel for each, gives both editors the same Exchange validation
 * group, and exposes the panels and editors to a presenter through an explicit interface. The
 * presenter reads and writes values through that interface without touching the child controls.
 * Each nested editor pairs a use-defaults radio button with a use-custom one in a single browser
 * group, and at prerender it decides which inputs are enabled from that choice and from
 * modification flags kept in view state. Properties that touch a child control call
 * EnsureChildControls first, so callers may use them before the page has built the control tree.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using IControl = Daldalio.Adaxes.Web.Common.Controls.IControl;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using CompareValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CompareValidator;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>Provides users the ability to edit AdmMailboxUsageExchangeParameters.</summary>
    public class MailboxUsageExchangeParametersEditor : ExchangeParametersEditor, MailboxUsageExchangeParametersEditorPresenter._IMailboxUsageExchangeParametersEditor
    {
        #region MailboxUsageExchangeParametersEditor.StorageQuotasEditor class

        /// <summary>
        /// Edits the three mailbox quota sizes in gigabytes, or leaves them to the database
        /// defaults. Its client counterpart is the script component named in the attribute, loaded
        /// from the listed script file.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.StorageQuotasEditor"),
        ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/MailboxUsageExchangeParametersEditor.js")]
        private class StorageQuotasEditor : ScriptControlBase, MailboxUsageExchangeParametersEditorPresenter.IStorageQuotasEditor, IControl
        {
            /// <summary>
            /// AddNumberTextBox applies these bounds to each quota editor, so every quota must lie
            /// between 0 and 2047 GB inclusive.
            /// </summary>
            private const double QuotaMinValueGB = (double)0;
            private const double QuotaMaxValueGB = (double)2047;

            /// <summary>
            /// BuildCssClass appends the default class to the root div. The item and checkbox panel
            /// classes style the two radio sections and the nested editors panel, and the three
            /// editor classes let styling tell the quota inputs apart.
            /// </summary>
            private const string DefaultCssClass = "storageQuotasEditor";
            private const string ItemPanelCssClass = "storageQuotasEditor-itemPnl";
            private const string CheckboxesPanelCssClass = "storageQuotasEditor-cBoxPnl";

            private const string IssueWarningEditorCssClass = "storageQuotasEditor-issueWarEdit";
            private const string ProhibitSendEditorCssClass = "storageQuotasEditor-prohibitSendEdit";
            private const string ProhibitSendReceiveEditorCssClass = "storageQuotasEditor-prohibitSendReceiveEdit";

            private RadioButton useDefaultRadioButton;
            private RadioButton useCustomRadioButton;

            private ByteQuantifiedSizeEditor issueWarningEditor;
            private ByteQuantifiedSizeEditor prohibitSendEditor;
            private ByteQuantifiedSizeEditor prohibitSendReceiveEditor;

            /// <summary>
            /// These validators require prohibit send to be at least the warning quota, and
            /// prohibit send and receive to be at least both the warning quota and the prohibit
            /// send quota.
            /// </summary>
            private CompareValidator sendCompareWarningVal;
            private CompareValidator sendReceiveCompareWarningVal;
            private CompareValidator sendReceiveCompareSendVal;

            /// <summary>
            /// The group is stored in view state so it survives postbacks. The setter also copies
            /// it to the three size editors and three compare validators, so they all fire when
            /// that group is validated. EnsureChildControls comes first because those children are
            /// assigned only in CreateChildControls.
            /// </summary>
            public string ValidationGroup
            {
                get
                {
                    EnsureChildControls();
                    return ViewStateAccessor.GetValue<string>("validationGroup", string.Empty);
                }
                set
                {
                    EnsureChildControls();
                    ViewStateAccessor.SetValue("validationGroup", value);

                    issueWarningEditor.ValidationGroup = value;
                    prohibitSendEditor.ValidationGroup = value;
                    prohibitSendReceiveEditor.ValidationGroup = value;

                    sendCompareWarningVal.ValidationGroup = value;
                    sendReceiveCompareWarningVal.ValidationGroup = value;
                    sendReceiveCompareSendVal.ValidationGroup = value;
                }
            }

            /// <summary>
            /// The two radio buttons share a GroupName, so the browser keeps only one checked, but
            /// their server-side Checked values are independent. The setter therefore writes both:
            /// setting false leaves defaults unchecked and custom checked.
            /// </summary>
            public bool UseDefaults
            {
                get { return UseDefaultRadioButton.Checked; }
                set
                {
                    UseDefaultRadioButton.Checked = value;
                    UseCustomRadioButton.Checked = !value;
                }
            }

            /// <summary>
            /// Quota values pass straight through to the matching size editors; the ordering
            /// between quotas is enforced only by the compare validators.
            /// </summary>
            public Interop.Adsi.Exchange.IAdmByteQuantifiedSize IssueWarningQuota
            {
                get { return IssueWarningEditor.Value; }
                set { IssueWarningEditor.Value = value; }
            }

            public Interop.Adsi.Exchange.IAdmByteQuantifiedSize ProhibitSendQuota
            {
                get { return ProhibitSendEditor.Value; }
                set { ProhibitSendEditor.Value = value; }
            }

            public Interop.Adsi.Exchange.IAdmByteQuantifiedSize ProhibitSendReceiveQuota
            {
                get { return ProhibitSendReceiveEditor.Value; }
                set { ProhibitSendReceiveEditor.Value = value; }
            }

            /// <summary>
            /// When this is false, OnPreRender disables both radio buttons, so the user cannot
            /// switch between defaults and custom values. It reads as true when nothing is stored.
            /// </summary>
            public bool UseDatabaseDefaultsAllowed
            {
                get { return ViewStateAccessor.GetValue<bool>("useDatabaseDefaultsAllowed", true); }
                set { ViewStateAccessor.SetValue("useDatabaseDefaultsAllowed", value); }
            }

            /// <summary>
            /// Each quota has its own modification flag, which reads as true when absent from view
            /// state. OnPreRender enables an editor only when its flag is set and custom values are
            /// chosen; the attributes also give each flag a camel-case client property name.
            /// </summary>
            [ClientPropertyName("issueWarningQuotaModificationAllowed")]
            [DefaultValue(true)]
            [ClientProperty]
            public bool IssueWarningQuotaModificationAllowed
            {
                get { return ViewStateAccessor.GetValue<bool>("IssueWarningQuotaModificationAllowed", true); }
                set { ViewStateAccessor.SetValue("IssueWarningQuotaModificationAllowed", value); }
            }

            [ClientPropertyName("prohibitSendQuotaModificationAllowed")]
            [DefaultValue(true)]
            [ClientProperty]
            public bool ProhibitSendQuotaModificationAllowed
            {
                get { return ViewStateAccessor.GetValue<bool>("ProhibitSendQuotaModificationAllowed", true); }
                set { ViewStateAccessor.SetValue("ProhibitSendQuotaModificationAllowed", value); }
            }

            [ClientPropertyName("prohibitSendReceiveQuotaModificationAllowed")]
            [DefaultValue(true)]
            [ClientProperty]
            public bool ProhibitSendReceiveQuotaModificationAllowed
            {
                get { return ViewStateAccessor.GetValue<bool>("ProhibitSendReceiveQuotaModificationAllowed", true); }
                set { ViewStateAccessor.SetValue("ProhibitSendReceiveQuotaModificationAllowed", value); }
            }


            /// <summary>
            /// Kept in view state, false by default, and marked as a client property named
            /// isOnlineMailbox.
            /// </summary>
            [ClientProperty]
            [ClientPropertyName("isOnlineMailbox")]
            [DefaultValue(false)]
            public bool IsOnlineMailbox
            {
                get { return ViewStateAccessor.GetValue("IsOnlineMailbox", false); }
                set { ViewStateAccessor.SetValue("IsOnlineMailbox", value); }
            }


            /// <summary>
            /// Pushes the enabled state to the radios and editors, reading it back through
            /// base.Enabled. OnPreRender later recomputes each child's Enabled from the permission
            /// flags and the radio choice, so for these children the values set here hold only
            /// until prerender.
            /// </summary>
            public override bool Enabled
            {
                get { return base.Enabled; }
                set
                {
                    base.Enabled = value;

                    UseDefaultRadioButton.Enabled = Enabled;
                    UseCustomRadioButton.Enabled = Enabled;
                    IssueWarningEditor.Enabled = Enabled;
                    ProhibitSendEditor.Enabled = Enabled;
                    ProhibitSendReceiveEditor.Enabled = Enabled;
                }
            }


            /// <summary>
            /// Renders the control's root element as a div.
            /// </summary>
            protected override HtmlTextWriterTag TagKey
            {
                get { return HtmlTextWriterTag.Div; }
            }

            /// <summary>
            /// Builds two panels: the top one holds the defaults radio button, and the bottom one
            /// holds the custom button plus a nested panel with the three size editors. Defaults
            /// are checked on creation, so a new control starts in defaults mode until UseDefaults
            /// or posted data changes it. Each validator is created after both editors it refers
            /// to, because AddValidator reads their IDs.
            /// </summary>
            protected override void CreateChildControls()
            {
                //Top panel that contains Use Defaults button
                Panel topPanel = new Panel();
                Controls.Add(topPanel);

                topPanel.CssClass = ItemPanelCssClass;

                useDefaultRadioButton = new RadioButton();
                useDefaultRadioButton.ID = "UseDefaultsRBtn";
                useDefaultRadioButton.Checked = true;
                topPanel.Controls.Add(useDefaultRadioButton);

                useDefaultRadioButton.Text = ManageDirectoryStrings.UseMailboxDatabaseDefaults;
                // Using the control's UniqueID as the group name gives each instance of this
                // editor on one page its own radio group.
                useDefaultRadioButton.GroupName = UniqueID;
                useDefaultRadioButton.CssClass = "radioBtn";


                //Bottom panel that contains Use Custom button and custom quota size text boxes
                Panel bottomPanel = new Panel();
                Controls.Add(bottomPanel);

                bottomPanel.CssClass = ItemPanelCssClass;

                useCustomRadioButton = new RadioButton();
                useCustomRadioButton.ID = "UseCustomRBtn";
                bottomPanel.Controls.Add(useCustomRadioButton);

                useCustomRadioButton.Text = ManageDirectoryStrings.MailboxSizeExceedsAmount;
                useCustomRadioButton.GroupName = UniqueID;
                useCustomRadioButton.CssClass = "radioBtn";

                //Checkboxes panel
                Panel checkBoxesPanel = new Panel();
                bottomPanel.Controls.Add(checkBoxesPanel);

                checkBoxesPanel.CssClass = CheckboxesPanelCssClass;

                issueWarningEditor = new ByteQuantifiedSizeEditor();
                issueWarningEditor.ID = "WarnEdit";
                AddNumberTextBox(checkBoxesPanel, issueWarningEditor, ManageDirectoryStrings.IssueWarningAtGb);

                issueWarningEditor.CssClass = IssueWarningEditorCssClass;


                prohibitSendEditor = new ByteQuantifiedSizeEditor();
                prohibitSendEditor.ID = "PSendEdit";
                AddNumberTextBox(checkBoxesPanel, prohibitSendEditor, ManageDirectoryStrings.ProhibitSendAtGb);

                prohibitSendEditor.CssClass = ProhibitSendEditorCssClass;

                sendCompareWarningVal = new CompareValidator();
                // Validator IDs derive from the editor they check. Prohibit send and receive has
                // two validators, so the _1 and _2 suffixes keep both their IDs and their callout
                // IDs distinct.
                sendCompareWarningVal.ID = prohibitSendEditor.ID + "Val";
                // For example, a warning of 5 GB with prohibit send at 4 GB fails this
                // GreaterOrEqual check, while 5 and 5 passes.
                AddValidator(sendCompareWarningVal, prohibitSendEditor, issueWarningEditor, ManageDirectoryStrings.IssueWarningAt);


                prohibitSendReceiveEditor = new ByteQuantifiedSizeEditor();
                prohibitSendReceiveEditor.ID = "PSendReceiveEdit";
                AddNumberTextBox(checkBoxesPanel, prohibitSendReceiveEditor, ManageDirectoryStrings.ProhibitSendAndReceiveAtGb);

                prohibitSendReceiveEditor.CssClass = ProhibitSendReceiveEditorCssClass;

                sendReceiveCompareWarningVal = new CompareValidator();
                sendReceiveCompareWarningVal.ID = prohibitSendReceiveEditor.ID + "Val_1";
                // The send-and-receive quota is checked against each lower quota separately: with
                // warning 2, send 6 and send-receive 4, this check passes and the next one fails.
                AddValidator(sendReceiveCompareWarningVal, prohibitSendReceiveEditor, issueWarningEditor, ManageDirectoryStrings.IssueWarningAt);

                sendReceiveCompareSendVal = new CompareValidator();
                sendReceiveCompareSendVal.ID = prohibitSendReceiveEditor.ID + "Val_2";
                AddValidator(sendReceiveCompareSendVal, prohibitSendReceiveEditor, prohibitSendEditor, ManageDirectoryStrings.ProhibitSendAt);
            }

            /// <summary>
            /// Runs after the base prerender and recomputes enabled states on every request. The
            /// radio buttons follow UseDatabaseDefaultsAllowed, and each size editor is enabled
            /// only when its modification flag is true and custom values are selected. With
            /// UseDefaults true, all three editors are disabled whatever the flags say.
            /// </summary>
            protected override void OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);

                useDefaultRadioButton.Enabled = UseDatabaseDefaultsAllowed;
                useCustomRadioButton.Enabled = UseDatabaseDefaultsAllowed;

                IssueWarningEditor.Enabled = IssueWarningQuotaModificationAllowed && !UseDefaults;
                ProhibitSendEditor.Enabled = ProhibitSendQuotaModificationAllowed && !UseDefaults;
                ProhibitSendReceiveEditor.Enabled = ProhibitSendReceiveQuotaModificationAllowed && !UseDefaults;
            }

            /// <summary>
            /// Rejects a null builder, lets the base add its classes, then appends this control's
            /// default class.
            /// </summary>
            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }

                base.BuildCssClass(cssClassBuilder);
                HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
            }


            /// <summary>
            /// These accessors build the child tree on first use, so property setters called before
            /// CreateChildControls never read unassigned fields.
            /// </summary>
            private RadioButton UseDefaultRadioButton
            {
                get
                {
                    EnsureChildControls();
                    return useDefaultRadioButton;
                }
            }

            private RadioButton UseCustomRadioButton
            {
                get
                {
                    EnsureChildControls();
                    return useCustomRadioButton;
                }
            }

            private ByteQuantifiedSizeEditor IssueWarningEditor
            {
                get
                {
                    EnsureChildControls();
                    return issueWarningEditor;
                }
            }

            private ByteQuantifiedSizeEditor ProhibitSendEditor
            {
                get
                {
                    EnsureChildControls();
                    return prohibitSendEditor;
                }
            }

            private ByteQuantifiedSizeEditor ProhibitSendReceiveEditor
            {
                get
                {
                    EnsureChildControls();
                    return prohibitSendReceiveEditor;
                }
            }

            /// <summary>
            /// Adds the editor to the panel, labels it, and sets it to show gigabytes within a 0 to
            /// 2047 GB range. The out-of-range message is formatted from MinValue and MaxValue
            /// after they are assigned, so it shows the same bounds the editor checks.
            /// </summary>
            private static void AddNumberTextBox(Panel panel, ByteQuantifiedSizeEditor editor, string title)
            {
                panel.Controls.Add(editor);

                editor.Text = title;
                editor.DisplayMode = ByteQuantifiedSizeEditorDisplayMode.GBytes;
                var minValue = new Adaxes.Adsi.Exchange.AdmByteQuantifiedSize();
                minValue.SetGBytes(QuotaMinValueGB);
                editor.MinValue = minValue;
                var maxValue = new Adaxes.Adsi.Exchange.AdmByteQuantifiedSize();
                maxValue.SetGBytes(QuotaMaxValueGB);
                editor.MaxValue = maxValue;
                editor.OutOfRangeValueMessage = string.Format(ManageDirectoryStrings.OutOfRangeMessage, editor.MinValue, editor.MaxValue);
            }

            /// <summary>
            /// Adds the validator to this control rather than to the inner panel and links it to
            /// the two editors by ID; GreaterOrEqual means the validated editor must be at least
            /// the compared one. Display None hides the validator's own text, and a callout
            /// extender targeting the validator's ID shows a message naming the quota that must not
            /// be exceeded from below.
            /// </summary>
            private void AddValidator(CompareValidator validator, ByteQuantifiedSizeEditor controlToValidate, ByteQuantifiedSizeEditor controlToCompare, string greaterThanPropertyName)
            {
                Controls.Add(validator);

                validator.ControlToValidate = controlToValidate.ID;
                validator.ControlToCompare = controlToCompare.ID;
                validator.Display = ValidatorDisplay.None;
                validator.SetFocusOnError = true;
                validator.ErrorMessage = global::Resources.Strings.InvalidValue;
                validator.CompareOperator = CompareValidatorOperator.GreaterOrEqual;

                var validatorEx = new ValidatorCalloutExtender();
                validatorEx.ID = validator.ID + "_Ex";
                validatorEx.TargetControlID = validator.ID;
                validatorEx.ErrorDescription = string.Format(ManageDirectoryStrings.ValueMustBeGreaterThan, greaterThanPropertyName);
                validatorEx.Width = Unit.Pixel(250);
                Controls.Add(validatorEx);
            }
        }

        #endregion

        /// <summary>
        /// BuildCssClass appends this class to the outer editor's root element.
        /// </summary>
        private const string defaultCssClass = "mailboxUsageEditor";

        /*views*/
        private StorageQuotasEditor storageQuotasEditor;
        private DeletedItemRetentionEditor deletedItemRetentionEditor;

        /*Panels that contains StorageQuotasView and DeletedItemRetentionView*/
        private Panel storageQuotasPanel;
        private Panel deletedItemRetentionPanel;


        #region MailboxUsageExchangeParametersEditorPresenter._IMailboxUsageExchangeParametersEditor

        /// <summary>
        /// These explicit interface members give the presenter the panels and nested editors while
        /// keeping them private to other callers. Each access ensures the child controls exist
        /// first.
        /// </summary>
        Web.Common.Controls.IPanel MailboxUsageExchangeParametersEditorPresenter._IMailboxUsageExchangeParametersEditor.StorageQuotasPanel
        {
            get { return StorageQuotasPanel; }
        }

        Web.Common.Controls.IPanel MailboxUsageExchangeParametersEditorPresenter._IMailboxUsageExchangeParametersEditor.DeletedItemRetentionPanel
        {
            get { return DeletedItemRetentionPanel; }
        }

        MailboxUsageExchangeParametersEditorPresenter.IStorageQuotasEditor MailboxUsageExchangeParametersEditorPresenter._IMailboxUsageExchangeParametersEditor.StorageQuotasEditor
        {
            get
            {
                EnsureChildControls();
                return storageQuotasEditor;
            }
        }

        MailboxUsageExchangeParametersEditorPresenter.IDeletedItemRetentionEditor MailboxUsageExchangeParametersEditorPresenter._IMailboxUsageExchangeParametersEditor.DeletedItemRetentionEditor
        {
            get
            {
                EnsureChildControls();
                return deletedItemRetentionEditor;
            }
        }

        #endregion

        private Panel StorageQuotasPanel
        {
            get
            {
                EnsureChildControls();
                return storageQuotasPanel;
            }
        }

        private Panel DeletedItemRetentionPanel
        {
            get
            {
                EnsureChildControls();
                return deletedItemRetentionPanel;
            }
        }

        /// <summary>
        /// Calls the base before using ContentPanel. Each section gets its own panel holding a
        /// title panel followed by its editor. Both editors join ExchangeValidationGroup, so their
        /// validators run together with the rest of the Exchange parameters.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            storageQuotasPanel = new Panel();
            ContentPanel.Controls.Add(storageQuotasPanel);

            Panel storageQuotasTitlePanel = CreateTitlePanel(ManageDirectoryStrings.StorageQuotasTitle, true);
            storageQuotasPanel.Controls.Add(storageQuotasTitlePanel);

            storageQuotasEditor = new StorageQuotasEditor();
            storageQuotasEditor.ID = "StQEdit";
            storageQuotasPanel.Controls.Add(storageQuotasEditor);

            // Setting this runs the nested editor's setter, which creates its children and copies
            // the group to its three size editors and three compare validators.
            storageQuotasEditor.ValidationGroup = ExchangeValidationGroup;



            deletedItemRetentionPanel = new Panel();
            ContentPanel.Controls.Add(deletedItemRetentionPanel);

            Panel deletedItemRetentioinTitlePanel = CreateTitlePanel(ManageDirectoryStrings.DeletedItemsRetention, true);
            deletedItemRetentionPanel.Controls.Add(deletedItemRetentioinTitlePanel);

            deletedItemRetentionEditor = new DeletedItemRetentionEditor();
            deletedItemRetentionEditor.ID = "RetEdit";
            deletedItemRetentionPanel.Controls.Add(deletedItemRetentionEditor);

            deletedItemRetentionEditor.ValidationGroup = ExchangeValidationGroup;
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        /// <summary>
        /// The presenter receives this control and drives it through the explicit interface members
        /// above.
        /// </summary>
        protected override Web.Common.IPresenter CreatePresenter()
        {
            return new MailboxUsageExchangeParametersEditorPresenter(this);
        }

      

        #region MailboxUsageExchangeParametersEditor.DeletedItemRetentionEditor class

        /// <summary>
        /// Edits deleted item retention: either the database defaults, or a custom number of days
        /// plus a flag that keeps items until the database is backed up. Like the quota editor, it
        /// has a matching client component from the same script file.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.DeletedItemRetentionEditor"),
        ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/MailboxUsageExchangeParametersEditor.js")]
        private class DeletedItemRetentionEditor : ScriptControlBase, MailboxUsageExchangeParametersEditorPresenter.IDeletedItemRetentionEditor, IControl
        {
            /// <summary>
            /// The text box's validator checks this range. Worked number: 24855 days times 86400
            /// seconds a day is 2,147,472,000, just below 2,147,483,647, while 24856 days would
            /// exceed it.
            /// </summary>
            private const int RetainDeletedItemsForMinValue = 0;
            private const int RetainDeletedItemsForMaxValue = 24855; //i.e. Int32.MaxValue of seconds.

            private const string DefaultCssClass = "delItemsRetEditor";
            private const string UseDefaultsPanelCssClass = "delItemsRetEditor-useDefsPnl";
            private const string UseCustomPanelCssClass = "delItemsRetEditor-useCustomPnl";


            private RadioButton useDefaultRadioButton;
            private RadioButton useCustomRadioButton;
            private TextBox retainDeletedItemsForTextBox;
            private CheckBox retainUntilBackupCheckBox;

            /// <summary>
            /// This is the editor's only validator, and its ValidationGroup doubles as the editor's
            /// ValidationGroup.
            /// </summary>
            private NumberRangeValidator validator;

            /// <summary>
            /// The setter returns early when nothing changes; otherwise it sets both buttons so
            /// that exactly one is checked on the server side as well.
            /// </summary>
            public bool UseDefaults
            {
                get { return UseDefaultRadioButton.Checked; }

                set
                {
                    if (value == UseDefaults) return;
                    if (value)
                    {
                        UseDefaultRadioButton.Checked = true;
                        UseCustomRadioButton.Checked = false;
                    }
                    else
                    {
                        UseDefaultRadioButton.Checked = false;
                        UseCustomRadioButton.Checked = true;
                    }
                }
            }
            
            /// <summary>
            /// Passes through to the check box; OnPreRender decides whether the box can be edited.
            /// </summary>
            public bool RetainDeletedItemsUntilBackup
            {
                get { return RetainUntilBackupCheckBox.Checked; }
                set { RetainUntilBackupCheckBox.Checked = value; }
            }

            /// <summary>
            /// A view-state flag, true by default. Its setter does nothing when the value is
            /// unchanged; otherwise it enables or disables both radio buttons and enables the
            /// backup check box only when custom is selected. OnPreRender later recomputes the
            /// check box from the same two conditions.
            /// </summary>
            [ClientPropertyName("retentionModificationAllowed")]
            [ClientProperty]
            [DefaultValue(true)]
            public bool RetentionModificationAllowed
            {
                get { return ViewStateAccessor.GetValue("RetentionModificationAllowed", true); }
                set
                {
                    if (value == RetentionModificationAllowed)
                    {
                        return;
                    }
                    ViewStateAccessor.SetValue("RetentionModificationAllowed", value);

                    UseDefaultRadioButton.Enabled = value;
                    UseCustomRadioButton.Enabled = value;
                    RetainUntilBackupCheckBox.Enabled = UseCustomRadioButton.Checked ? value : false;
                }
            }

            /// <summary>
            /// Returns -1 when the box is empty or its text is not an integer in the current
            /// culture: "" or "ten" give -1, and "30" gives 30. NumberStyles.Integer allows a sign,
            /// so "-3" is returned as -3; the validator's minimum of 0 is what rejects such input.
            /// </summary>
            public int RetainDeletedItemsForDays
            {
                get
                {
                    if (String.IsNullOrEmpty(RetainDeletedItemsForTextBox.Text))
                    {
                        return -1;
                    }
                    int retainDays;
                    if (!Int32.TryParse(RetainDeletedItemsForTextBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out retainDays))
                    {
                        return -1;
                    }
                    return retainDays;
                }
                // Any negative value clears the box, mirroring the getter's -1. A value of 14 is
                // written as "14" using current culture formatting.
                set
                {
                    if (value < 0)
                    {
                        RetainDeletedItemsForTextBox.Text = string.Empty;
                        return;
                    }
                    RetainDeletedItemsForTextBox.Text = value.ToString(CultureInfo.CurrentCulture);
                }
            }

            /// <summary>
            /// Follows the same pattern as RetentionModificationAllowed but covers only the days
            /// box, which is enabled only while custom is selected.
            /// </summary>
            [ClientPropertyName("retainDeletedItemsForDaysModificationAllowed")]
            [ClientProperty]
            [DefaultValue(true)]
            public bool RetainDeletedItemsForDaysModificationAllowed
            {
                get { return ViewStateAccessor.GetValue<bool>("RetainDeletedItemsForDaysModificationAllowed", true); }
                set
                {
                    if (value == RetainDeletedItemsForDaysModificationAllowed)
                    {
                        return;
                    }
                    ViewStateAccessor.SetValue("RetainDeletedItemsForDaysModificationAllowed", value);
                    RetainDeletedItemsForTextBox.Enabled = UseCustomRadioButton.Checked ? value : false;
                }
            }

            protected override HtmlTextWriterTag TagKey
            {
                get { return HtmlTextWriterTag.Div; }
            }

            /// <summary>
            /// The defaults button starts checked, so the custom controls begin disabled unless
            /// UseDefaults is set to false or the posted radio state selects custom. The days box
            /// is followed by its validator and callout, and the backup check box is added last to
            /// the bottom panel.
            /// </summary>
            protected override void CreateChildControls()
            {
                base.CreateChildControls();

                //Top panel that contains Use Defaults button
                Panel topPanel = new Panel();
                Controls.Add(topPanel);

                topPanel.CssClass = UseDefaultsPanelCssClass;

                useDefaultRadioButton = new RadioButton();
                useDefaultRadioButton.ID = "UseDefsRBtn";
                useDefaultRadioButton.Checked = true;
                topPanel.Controls.Add(useDefaultRadioButton);

                useDefaultRadioButton.Text = ManageDirectoryStrings.UseMailboxDatabaseDefaults;
                // Using UniqueID as the group name keeps this radio group separate for each editor
                // instance and separate from the quota editor's group.
                useDefaultRadioButton.GroupName = UniqueID;
                useDefaultRadioButton.CssClass = "radioBtn";

                //Bottom panel that contains Use Custom button and custom retention controls
                Panel bottomPanel = new Panel();
                Controls.Add(bottomPanel);

                bottomPanel.CssClass = UseCustomPanelCssClass;

                useCustomRadioButton = new RadioButton();
                useCustomRadioButton.ID = "UseCustomRBtn";
                bottomPanel.Controls.Add(useCustomRadioButton);

                useCustomRadioButton.Text = ManageDirectoryStrings.KeepDeletedItemsForDays;
                useCustomRadioButton.GroupName = UniqueID;
                useCustomRadioButton.CssClass = "radioBtn";

                retainDeletedItemsForTextBox = new TextBox();
                retainDeletedItemsForTextBox.ID = "RDelItemsTBox";
                bottomPanel.Controls.Add(retainDeletedItemsForTextBox);
                retainDeletedItemsForTextBox.CssClass = "textBox";

                // With IsRequired and IsIntegerRequired set, an empty or non-integer box fails
                // whenever the validator is enabled. OnPreRender enables the validator only
                // together with the box, so an empty field does not block defaults mode.
                validator = new NumberRangeValidator();
                validator.ControlToValidate = retainDeletedItemsForTextBox.ID;
                validator.ID = retainDeletedItemsForTextBox.ID + "Val";
                validator.Display = ValidatorDisplay.None;
                validator.SetFocusOnError = true;
                validator.MinValue = RetainDeletedItemsForMinValue;
                validator.MaxValue = RetainDeletedItemsForMaxValue;
                validator.IsRequired = true;
                validator.IsIntegerRequired = true;
                validator.RequiredMessage = ManageDirectoryStrings.RequiredFieldMessage;
                validator.InvalidValueMessage = ManageDirectoryStrings.OnlyNumberMessage;
                // The range message is built after MinValue and MaxValue are set, so it reports 0
                // and 24855.
                validator.OutOfRangeMessage = String.Format(ManageDirectoryStrings.OutOfRangeMessage, validator.MinValue, validator.MaxValue);
                validator.ErrorMessage = global::Resources.Strings.InvalidValue;

                Controls.Add(validator);

                // The callout shows the validator's messages next to the box, because the
                // validator itself uses Display None.
                var validatorEx = new ValidatorCalloutExtender();
                validatorEx.ID = validator.ID + "_Ex";
                validatorEx.TargetControlID = validator.ID;
                validatorEx.Width = Unit.Pixel(300);
                Controls.Add(validatorEx);


                retainUntilBackupCheckBox = new CheckBox();
                retainUntilBackupCheckBox.ID = "RetUntilBackCBox";
                bottomPanel.Controls.Add(retainUntilBackupCheckBox);

                retainUntilBackupCheckBox.Text = ManageDirectoryStrings.DontPermanentlyDeleteItemsUntilDatabaseBackUp;
                retainUntilBackupCheckBox.CssClass = "checkbox";
            }

            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }

                base.BuildCssClass(cssClassBuilder);
                HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
            }

            /// <summary>
            /// The days box and the backup check box are enabled only in custom mode, and only when
            /// their modification flags allow it. The validator then copies the box's state: in
            /// defaults mode the box is disabled, so an empty value does not stop the page from
            /// validating.
            /// </summary>
            protected override void OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);

                RetainDeletedItemsForTextBox.Enabled = UseCustomRadioButton.Checked && RetainDeletedItemsForDaysModificationAllowed;
                RetainUntilBackupCheckBox.Enabled = UseCustomRadioButton.Checked && RetentionModificationAllowed;

                // This call is needed because the validator field is read directly rather than
                // through a lazy accessor.
                EnsureChildControls();
                validator.Enabled = RetainDeletedItemsForTextBox.Enabled;
            }


            /// <summary>
            /// The group is stored on the validator itself, the editor's only validating child,
            /// rather than in a view-state entry of its own.
            /// </summary>
            public string ValidationGroup
            {
                get
                {
                    EnsureChildControls();
                    return validator.ValidationGroup;
                }
                set
                {
                    EnsureChildControls();
                    validator.ValidationGroup = value;
                }
            }

            /// <summary>
            /// These accessors build the child tree on first use. The check box is exposed only
            /// through its ICheckBox interface, which covers the Checked and Enabled uses here.
            /// </summary>
            private RadioButton UseDefaultRadioButton
            {
                get
                {
                    EnsureChildControls();
                    return useDefaultRadioButton;
                }
            }

            private RadioButton UseCustomRadioButton
            {
                get
                {
                    EnsureChildControls();
                    return useCustomRadioButton;
                }
            }

            private TextBox RetainDeletedItemsForTextBox
            {
                get
                {
                    EnsureChildControls();
                    return retainDeletedItemsForTextBox;
                }
            }

            private Web.Common.Controls.ICheckBox RetainUntilBackupCheckBox
            {
                get
                {
                    EnsureChildControls();
                    return retainUntilBackupCheckBox;
                }
            }
        }

        #endregion
    }
}
