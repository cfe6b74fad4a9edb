/*
 * Builds the web editor for a recipient's general Exchange settings and hands its controls to
 * GeneralExchangeParametersEditorPresenter, which this control creates with itself as the view.
 * CreateChildControls lays out one table of seven hidden rows: alias, display name, expansion
 * server, MAPI rich text format, address-list hiding, out-of-office reply and delivery reports.
 * Below the table it adds a form view carrying fifteen custom attribute definitions. Every
 * interface getter first calls EnsureChildControls, so the presenter can reach a control before
 * the page lifecycle has built it. When the recipient changes, its path and directory object are
 * pushed into the expansion server picker and the custom attribute form. Two nested controls, a
 * three-option drop-down and a radio-button panel, implement the presenter's smaller view
 * interfaces.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Daldalio.Adaxes.Adsi.Exchange;
    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.ManageDirectory.Controls;
    using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
    using Daldalio.Adaxes.Web.Utils;

    using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
    using CustomValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator;
    using DropDownList = Daldalio.Adaxes.Web.UI.Common.Controls.DropDownList;
    using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
    using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
    using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;
    using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;
    using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

    /// <summary>
    /// Explicit _IGeneralExchangeParametersEditor members hand out controls as interface types such
    /// as ITableRow, ITextBox and ICheckBox rather than as the concrete controls created here.
    /// </summary>
    public class GeneralExchangeParametersEditor : ExchangeParametersEditor,
                                                   GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor
    {
        #region Constants

        /// <summary>
        /// BuildCssClass appends this after whatever classes the base editor contributes.
        /// </summary>
        private const string DefaultCssClass = "generalEditor";
        /// <summary>
        /// Each row class is assigned to its row's CssClass when that row is built, so the
        /// stylesheet can target single rows.
        /// </summary>
        private const string HideFromAddressListRowCssClass = "generalEditor-hideFromAddrListRow";
        private const string UseMapiRichTextFormatRowCssClass = "generalEditor-useMapiRow";
        private const string DeliveryReportsRowCssClass = "generalEditor-deliveryReportsRow";
        /// <summary>
        /// Assigned to the custom attributes section built in AddCustomAttributesEditor.
        /// </summary>
        private const string CustomAttributesSectionCssClass = "exPropertyEditor-customAttrSection";

        #endregion Constants

        #region Private members

        /// <summary>
        /// Created by the base CreateExchangePropertiesTable and placed in ContentPanel; each
        /// Add...Row method appends to it, so the call order in CreateChildControls is the display
        /// order.
        /// </summary>
        private Table exchangePropertiesTable;

        /// <summary>
        /// Each row field pairs with the control inside it: rows are what get shown or hidden, and
        /// the inner controls carry the values.
        /// </summary>
        private TableRow aliasRow;
        private TextBox aliasTextBox;
        private TableRow simpleDisplayNameRow;
        private TextBox simpleDisplayNameTextBox;

        private TableRow expansionServerRow;
        private SelectObjectTextBox expansionServerEditor;

        private TableRow useMapiRichTextFormatRow;
        private MapiRichFormatList useMapiRichTextFormatList;

        private TableRow hideFromAddressListRow;
        private CheckBox hideFromAddressListCheckBox;

        private TableRow sendOofMessageToOriginatorRow;
        private CheckBox sendOofMessageToOriginatorCheckBox;

        private DeliveryReportsEditor deliveryReportsEditor;
        private TableRow deliveryReportsEditorRow;

        /// <summary>
        /// Lives in ContentPanel below the table rather than in a table row.
        /// </summary>
        private DirectoryObjectFormView customAttributesEditor;
        /// <summary>
        /// Created in AddCustomAttributesEditor but not added to any control collection in this
        /// class; it is handed out through CustomAttributesSection.
        /// </summary>
        private DirectoryObjectFormViewPropertiesSection customAttributesSection;

        /// <summary>
        /// Each validator is bound to its text box by AddValidator and given a client-side check
        /// and a callout in the matching Add...Row method.
        /// </summary>
        private CustomValidator aliasValidator;
        private CustomValidator simpleDisplayNameValidator;

        #endregion Private members

        #region GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor Members

        /// <summary>
        /// Gets the alias row.
        /// </summary>
        ITableRow GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.AliasRow
        {
            get
            {
                // Every getter in this region builds the child controls on first access, so a
                // field is never returned before CreateChildControls has assigned it.
                EnsureChildControls();
                return aliasRow;
            }
        }

        /// <summary>
        /// Gets the simple display name row.
        /// </summary>
        ITableRow GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.SimpleDisplayNameRow
        {
            get
            {
                EnsureChildControls();
                return simpleDisplayNameRow;
            }
        }

        /// <summary>
        /// Gets hide from address row.
        /// </summary>
        ITableRow GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.HideFromAddressListRow
        {
            get
            {
                EnsureChildControls();
                return hideFromAddressListRow;
            }
        }

        /// <summary>
        /// Gets server expansion editor row.
        /// </summary>
        ITableRow GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.ExpansionServerRow
        {
            get
            {
                EnsureChildControls();
                return expansionServerRow;
            }
        }

        /// <summary>
        /// Gets use MAPI rich text format row.
        /// </summary>
        ITableRow GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.UseMapiRichTextFormatRow
        {
            get
            {
                EnsureChildControls();
                return useMapiRichTextFormatRow;
            }
        }

        /// <summary>
        /// Gets delivery reports editor row.
        /// </summary>
        ITableRow GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.DeliveryReportsEditorRow
        {
            get
            {
                EnsureChildControls();
                return deliveryReportsEditorRow;
            }
        }

        /// <summary>
        /// Gets Out Of Office message send to originator row.
        /// </summary>
        ITableRow GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.SendOofMessageToOriginatorRow
        {
            get
            {
                EnsureChildControls();
                return sendOofMessageToOriginatorRow;
            }
        }

        /// <summary>
        /// Gets alias text box.
        /// </summary>
        ITextBox GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.AliasTextBox
        {
            get
            {
                EnsureChildControls();
                return aliasTextBox;
            }
        }

        /// <summary>
        /// Gets simple display name text box.
        /// </summary>
        ITextBox GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.SimpleDisplayNameTextBox
        {
            get
            {
                EnsureChildControls();
                return simpleDisplayNameTextBox;
            }
        }

        /// <summary>
        /// Gets "Hide from Exchange address list" checkbox.
        /// </summary>
        ICheckBox GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.HideFromAddressListCheckBox
        {
            get
            {
                EnsureChildControls();
                return hideFromAddressListCheckBox;
            }
        }

        /// <summary>
        /// Gets "Out Of Office message send to originator" checkbox.
        /// </summary>
        ICheckBox GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.SendOofMessageToOriginatorCheckBox
        {
            get
            {
                EnsureChildControls();
                return sendOofMessageToOriginatorCheckBox;
            }
        }

        /// <summary>
        /// Gets use MAPI rich text format list.
        /// </summary>
        GeneralExchangeParametersEditorPresenter._IMapiRichFormatList GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.UseMapiRichTextFormatList
        {
            get
            {
                EnsureChildControls();
                return useMapiRichTextFormatList;
            }
        }

        /// <summary>
        /// Gets delivery reports editor.
        /// </summary>
        GeneralExchangeParametersEditorPresenter._IDeliveryReportsEditor GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.DeliveryReportsEditor
        {
            get
            {
                EnsureChildControls();
                return deliveryReportsEditor;
            }
        }

        /// <summary>
        /// Gets custom attributes editor.
        /// </summary>
        IDirectoryObjectFormView GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.CustomAttributesEditor
        {
            get
            {
                EnsureChildControls();
                return customAttributesEditor;
            }
        }

        /// <summary>
        /// Gets custom properties editor section.
        /// </summary>
        IDirectoryObjectFormViewPropertiesSection GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.CustomAttributesSection
        {
            get
            {
                EnsureChildControls();
                return customAttributesSection;
            }
        }

        /// <summary>
        /// Gets server expansion editor.
        /// </summary>
        ISelectObjectTextBox GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.ExpansionServerEditor
        {
            get
            {
                EnsureChildControls();
                return expansionServerEditor;
            }
        }

        /// <summary>
        /// Gets alias validator.
        /// </summary>
        BaseValidator GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.AliasValidator
        {
            get
            {
                EnsureChildControls();
                return aliasValidator;
            }
        }

        /// <summary>
        /// Gets simple display name validator.
        /// </summary>
        BaseValidator GeneralExchangeParametersEditorPresenter._IGeneralExchangeParametersEditor.SimpleDisplayNameValidator
        {
            get
            {
                EnsureChildControls();
                return simpleDisplayNameValidator;
            }
        }

        #endregion

        #region IControl Members

        /// <summary>
        /// The explicit IControl events forward to the ordinary Control lifecycle events, so
        /// handlers added through the interface run at the usual page stages.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }

        #endregion

        /// <summary>
        /// Creates the child controls.
        /// </summary>        
        protected override void CreateChildControls()
        {
            // Base child controls are built first; ContentPanel and the helpers used below, such
            // as CreatePropertyEditorRow, come from the base editor.
            base.CreateChildControls();

            exchangePropertiesTable = CreateExchangePropertiesTable();
            ContentPanel.Controls.Add(exchangePropertiesTable);

            // Rows are appended in this order, which is the order they render in, so the expansion
            // server and MAPI rows sit above the two check-box rows.
            AddAliasRow(exchangePropertiesTable);
            AddSimpleDisplayNameRow(exchangePropertiesTable);
            AddExpansionServerRow(exchangePropertiesTable);
            AddUseMapiRichTextFormatRow(exchangePropertiesTable);
            AddHideFromAddressListRow(exchangePropertiesTable);
            AddSendOofMessageToOriginatorRow(exchangePropertiesTable);
            AddDeliveryReportsRow(exchangePropertiesTable);
            // The custom attributes form is added to ContentPanel after the table, so it renders
            // below it.
            AddCustomAttributesEditor();

            // All seven rows start hidden, so a row appears only when something reaching it
            // through the interface row properties shows it; the custom attributes form is not
            // hidden here.
            aliasRow.Visible = false;
            simpleDisplayNameRow.Visible = false;
            hideFromAddressListRow.Visible = false;
            useMapiRichTextFormatRow.Visible = false;
            sendOofMessageToOriginatorRow.Visible = false;
            expansionServerRow.Visible = false;
            deliveryReportsEditorRow.Visible = false;
        }


        /// <summary>
        /// Rejects a null builder before the base call, then appends DefaultCssClass, so the
        /// rendered class list holds the base classes followed by generalEditor.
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
        /// Override hook that supplies the presenter; the presenter receives this instance as its
        /// _IGeneralExchangeParametersEditor view.
        /// </summary>
        protected override IPresenter CreatePresenter()
        {
            return new GeneralExchangeParametersEditorPresenter(this);
        }

        /// <summary>
        /// Passes the current recipient to the child editors.
        /// </summary>
        protected override void NotifyRecipientChanged()
        {
            // The base notification runs first; EnsureChildControls follows because both fields
            // below are assigned in CreateChildControls and would still be null if the recipient
            // changed before the controls were built.
            base.NotifyRecipientChanged();
            EnsureChildControls();

            // The picker receives only the recipient's path, while the form view receives a
            // one-element array holding the directory object itself; a null DirectoryObject throws
            // here when Path is read.
            expansionServerEditor.RecipientPath = ((DirectoryObjectInfo)Recipient.DirectoryObject).Path;
            customAttributesEditor.SetTargetObjects(new DirectoryObjectInfo[] { Recipient.DirectoryObject });
        }

        /// <summary>
        /// Adds an "Alias" cell to the specified table..
        /// </summary>
        /// <param name="table">Table to process.</param>
        private void AddAliasRow(Table table)
        {
            // A fixed ID keeps the text box's ID stable across requests.
            aliasTextBox = new TextBox();
            aliasTextBox.ID = "AliasTBox";
            aliasRow = CreatePropertyEditorRow(global::Resources.ManageDirectoryStrings.Alias, aliasTextBox);
            table.Rows.Add(aliasRow);

            aliasTextBox.CssClass = "textBox";

            // AddValidator binds the validator to the text box with the invalid-alias message;
            // ClientValidationFunction names the browser-side script routine that checks the alias
            // before postback, and AddCalloutExtender attaches the error callout.
            aliasValidator = new CustomValidator();
            AddValidator(aliasTextBox, aliasValidator, global::Resources.ManageDirectoryStrings.InvalidAlias);
            aliasValidator.ClientValidationFunction = "Daldalio.Adaxes.CustomValidator._validateExchangeAlias";
            AddCalloutExtender(aliasValidator);
        }

        /// <summary>
        /// Adds the "Simple Display Name" cell to the specified table..
        /// </summary>
        /// <param name="table">Table to process.</param>
        private void AddSimpleDisplayNameRow(Table table)
        {
            // Built the same way as the alias row, with its own fixed ID, invalid-name message and
            // client-side check.
            simpleDisplayNameTextBox = new TextBox();
            simpleDisplayNameTextBox.ID = "DisplayNameTBox";
            simpleDisplayNameRow = CreatePropertyEditorRow(global::Resources.ManageDirectoryStrings.DisplayName, simpleDisplayNameTextBox);
            table.Rows.Add(simpleDisplayNameRow);

            simpleDisplayNameTextBox.CssClass = "textBox";

            simpleDisplayNameValidator = new CustomValidator();
            AddValidator(simpleDisplayNameTextBox, simpleDisplayNameValidator, 
                global::Resources.ManageDirectoryStrings.InvalidSimpleDisplayName);
            simpleDisplayNameValidator.ClientValidationFunction = "Daldalio.Adaxes.CustomValidator._validateExchangeSimpleDisplayName";
            AddCalloutExtender(simpleDisplayNameValidator);
        }

        private void AddHideFromAddressListRow(Table table)
        {
            // The check box carries its own caption, so the row's label cell gets an empty string
            // and the panel's checkbox class styles the value cell.
            Panel valuePanel = new Panel();
            hideFromAddressListCheckBox = new CheckBox();
            valuePanel.Controls.Add(hideFromAddressListCheckBox);
            hideFromAddressListRow = CreatePropertyEditorRow(string.Empty, valuePanel);
            hideFromAddressListCheckBox.Text = global::Resources.ManageDirectoryStrings.HideFromAddrLists;
            valuePanel.CssClass = "checkbox";

            table.Rows.Add(hideFromAddressListRow);
            hideFromAddressListRow.CssClass = HideFromAddressListRowCssClass;
        }

        private void AddSendOofMessageToOriginatorRow(Table table)
        {
            // Same layout as the hide-from-address-list row: an empty label, and a check box with
            // its own text inside a checkbox-styled panel.
            Panel valuePanel = new Panel();
            sendOofMessageToOriginatorRow = CreatePropertyEditorRow(string.Empty, valuePanel);
            sendOofMessageToOriginatorCheckBox = new CheckBox();
            valuePanel.Controls.Add(sendOofMessageToOriginatorCheckBox);
            sendOofMessageToOriginatorCheckBox.Text = global::Resources.ManageDirectoryStrings.SendOutOfOfficeMessageToOriginator;
            valuePanel.CssClass = "checkbox";

            table.Rows.Add(sendOofMessageToOriginatorRow);
            sendOofMessageToOriginatorRow.CssClass = UseMapiRichTextFormatRowCssClass;
        }

        private void AddExpansionServerRow(Table table)
        {
            Panel valuePanel = new Panel();
            expansionServerRow = CreatePropertyEditorRow(global::Resources.ManageDirectoryStrings.ExpansionServer, valuePanel);
            table.Rows.Add(expansionServerRow);

            // The picker takes ExpansionServerListBox as its list type; its RecipientPath is
            // filled in later by NotifyRecipientChanged once a recipient is known.
            expansionServerEditor = new SelectObjectTextBox(typeof(ExpansionServerListBox));
            valuePanel.Controls.Add(expansionServerEditor);

            // With AllowEmpty the field may be left blank, and EmptyListMessage supplies the text
            // for the case where no servers are available to select.
            expansionServerEditor.EmptyListMessage = global::Resources.ManageDirectoryStrings.NoExpansionServersToSelect;
            expansionServerEditor.DialogTitle = global::Resources.ManageDirectoryStrings.SelectExpansionServer;
            expansionServerEditor.AllowEmpty = true;
            expansionServerEditor.DialogWidth = 650;
        }

        private void AddDeliveryReportsRow(Table table)
        {
            // Unlike the other rows, the label cell gets a Label control rather than a string,
            // through the CreatePropertyEditorRow overload that takes a control.
            Panel panel = new Panel();
            Label deliveryReportsLabel = new Label();
            deliveryReportsLabel.Text = global::Resources.ManageDirectoryStrings.DeliveryReports;
            deliveryReportsEditorRow = CreatePropertyEditorRow(deliveryReportsLabel, panel);
            deliveryReportsEditorRow.CssClass = DeliveryReportsRowCssClass;
            // The three radio buttons are not created here; DeliveryReportsEditor builds them in
            // its own CreateChildControls.
            deliveryReportsEditor = new DeliveryReportsEditor();
            panel.Controls.Add(deliveryReportsEditor);
            table.Rows.Add(deliveryReportsEditorRow);
        }

        private void AddUseMapiRichTextFormatRow(Table table)
        {
            // The list fills its three options in its own constructor, so they exist before the
            // row is built.
            useMapiRichTextFormatList = new MapiRichFormatList();
            useMapiRichTextFormatList.ID = "UseMapiRichTextFormatList";
            useMapiRichTextFormatRow = CreatePropertyEditorRow(global::Resources.ManageDirectoryStrings.UseMapiRichTextFormat, useMapiRichTextFormatList);
            table.Rows.Add(useMapiRichTextFormatRow);
        }

        /// <summary>
        /// Adds the additional attributes editor.
        /// </summary>
        private void AddCustomAttributesEditor()
        {
            // Added straight to ContentPanel rather than to a table row, after the properties
            // table.
            customAttributesEditor = new DirectoryObjectFormView();
            ContentPanel.Controls.Add(customAttributesEditor);
            ((IDirectoryObjectFormView)customAttributesEditor).CollapsedText = global::Resources.ManageDirectoryStrings.CustomAttributes;
            ((IDirectoryObjectFormView)customAttributesEditor).ExpandedText = global::Resources.ManageDirectoryStrings.CustomAttributes;
            // The footer is hidden, and the form's validators join ExchangeValidationGroup, so
            // they are checked together with the rest of the Exchange editor's validation.
            customAttributesEditor.DisplayFooter = false;
            customAttributesEditor.ValidatorValidationGroup = ExchangeValidationGroup;

            // Indexes run from 1 through 15 inclusive, giving fifteen definitions; each is keyed
            // by the name GetCustomAttributeName returns for that index and is typed as a
            // case-insensitive string.
            for (int index = 1; index <= 15; index++)
            {
                string name = AdmExchangeCustomAttributes.GetCustomAttributeName(index);
                customAttributesEditor.CustomPropertyDefinitions.Add(
                    name, new PropertySchemaInfo(false, NtdsSyntax.CaseIgnoreString, false, false, 0, 0));
            }

            // The section gets a fixed ID and the custom-attribute section class but is not
            // attached to a parent here.
            customAttributesSection = new DirectoryObjectFormViewPropertiesSection();
            customAttributesSection.ID = "CAttrsSec";
            customAttributesSection.CssClass = CustomAttributesSectionCssClass;
        }

        /// <summary>
        /// Each item's value is the enum member's number written as an invariant-culture string, so
        /// SelectedValue reads the same text whatever the page culture and can be mapped back to
        /// the enum.
        /// </summary>
        private class MapiRichFormatList : DropDownList, GeneralExchangeParametersEditorPresenter._IMapiRichFormatList
        {
            public MapiRichFormatList()
            {
                Items.Add(new ListItem(global::Resources.Strings.Never,
                    ((int)ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER)
                    .ToString(CultureInfo.InvariantCulture)));
                Items.Add(new ListItem(global::Resources.Strings.Always,
                    ((int)ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS)
                    .ToString(CultureInfo.InvariantCulture)));
                Items.Add(new ListItem(global::Resources.Strings.UseDefaultSettings,
                    ((int)ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS)
                    .ToString(CultureInfo.InvariantCulture)));

                CssClass = defaultCssClass;
            }

            #region Constants

            private const string defaultCssClass = "exchangeParametersEditor-select";

            #endregion Constants

            /// <summary>
            /// Translates between the enum and SelectedValue in both directions.
            /// </summary>
            public ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM Value
            {
                get
                {
                    // The literal cases must match the numbers the constructor writes into the
                    // items; any other string, including an empty one when nothing is selected,
                    // falls back to NEVER, the same result as "0".
                    switch (SelectedValue)
                    {
                        case "0":
                            return ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER;
                        case "1":
                            return ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ALWAYS;
                        case "2":
                            return ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_USEDEFAULTSETTINGS;
                    }
                    return ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM.ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_NEVER;
                }
                set
                {
                    // Writes the enum's number as invariant text, so the item whose value equals
                    // that number becomes selected.
                    SelectedValue = ((int)value).ToString(CultureInfo.InvariantCulture);
                }
            }

            /// <summary>
            /// This nested class implements IControl on its own, so it repeats the same event
            /// forwarding as the outer editor.
            /// </summary>
            event EventHandler IControl.Init
            {
                add { Init += value; }
                remove { Init -= value; }
            }

            event EventHandler IControl.Load
            {
                add { Load += value; }
                remove { Load -= value; }
            }

            event EventHandler IControl.PreRender
            {
                add { PreRender += value; }
                remove { PreRender -= value; }
            }
        }

        /// <summary>
        /// Panel holding the manager, originator and do-not-send delivery-report radio buttons;
        /// they are created in CreateChildControls, share one group so the browser allows a single
        /// choice, and start disabled.
        /// </summary>
        private class DeliveryReportsEditor : Panel, GeneralExchangeParametersEditorPresenter._IDeliveryReportsEditor
        {
            private RadioButton managerRadioButton;
            private RadioButton originatorRadioButton;
            private RadioButton doNotSendRadioButton;

            /// <summary>
            /// Like the outer getters, each one builds the buttons before handing them out.
            /// </summary>
            IRadioButton GeneralExchangeParametersEditorPresenter._IDeliveryReportsEditor.ManagerRadioButton
            {
                get
                {
                    EnsureChildControls();
                    return managerRadioButton;
                }
            }

            IRadioButton GeneralExchangeParametersEditorPresenter._IDeliveryReportsEditor.OriginatorRadioButton
            {
                get
                {
                    EnsureChildControls();
                    return originatorRadioButton;
                }
            }

            IRadioButton GeneralExchangeParametersEditorPresenter._IDeliveryReportsEditor.DoNotSendRadioButton
            {
                get
                {
                    EnsureChildControls();
                    return doNotSendRadioButton;
                }
            }

            /// <summary>
            /// Does not call EnsureChildControls, so the buttons must already exist, for example
            /// once any getter above has run. Appending _x moves the manager button into a group of
            /// its own, so the browser no longer clears it when originator or do-not-send is
            /// chosen; each further call appends another suffix.
            /// </summary>
            void GeneralExchangeParametersEditorPresenter._IDeliveryReportsEditor.EnableMultipleSelection()
            {
                managerRadioButton.GroupName += "_x";
                // One script is built and attached to the onclick of all three buttons; it uses
                // jQuery and the buttons' rendered ClientIDs.
                StringBuilder behaviorBuilder = new StringBuilder();
                behaviorBuilder.AppendFormat(
                    "var jGroupCheckBox = $('#{0}'); var groupName = jGroupCheckBox.attr('name');",
                    doNotSendRadioButton.ClientID);
                // On any click, the manager button's name attribute is set to the do-not-send
                // button's name, joining it to that group on the page.
                behaviorBuilder.AppendFormat(
                    "var jUngroupCheckBox = $('#{0}'); jUngroupCheckBox.attr('name', groupName);",
                    managerRadioButton.ClientID);
                // Then do-not-send and manager are both unchecked and the clicked button is
                // checked; clicking originator, for example, leaves originator checked and the
                // other two cleared.
                behaviorBuilder.Append("jGroupCheckBox.removeAttr('checked');");
                behaviorBuilder.Append("jUngroupCheckBox.removeAttr('checked');");
                behaviorBuilder.Append("$(this).attr('checked', 'checked');");

                managerRadioButton.Attributes.Add("onclick", behaviorBuilder.ToString());
                originatorRadioButton.Attributes.Add("onclick", behaviorBuilder.ToString());
                doNotSendRadioButton.Attributes.Add("onclick", behaviorBuilder.ToString());
            }

            protected override void CreateChildControls()
            {
                // Each button goes through AddRadioButton, which wraps it in its own panel, so
                // they render stacked in the order manager, originator, do-not-send.
                base.CreateChildControls();

                managerRadioButton = new RadioButton();
                AddRadioButton(managerRadioButton, global::Resources.ManageDirectoryStrings.SendDeliveryReportsToManager, "SendToManagerRadioButton");

                originatorRadioButton = new RadioButton();
                AddRadioButton(originatorRadioButton, global::Resources.ManageDirectoryStrings.SendDeliveryReportsToOriginator, "SendToOriginatorRadioButton");

                doNotSendRadioButton = new RadioButton();
                AddRadioButton(doNotSendRadioButton, global::Resources.ManageDirectoryStrings.DoNotSendDeliveryReports, "DoNotSendRadioButton");
            }

            private void AddRadioButton(RadioButton valueRadioButton, string title, string id)
            {
                // A fresh panel per button puts each button in its own block inside this editor.
                Panel rbPanel = new Panel();
                Controls.Add(rbPanel);

                valueRadioButton.ID = id;
                rbPanel.Controls.Add(valueRadioButton);
                valueRadioButton.CssClass = "radioBtn inline-block";
                // GroupName is this panel's UniqueID, so the three buttons form a group of their
                // own and cannot clash with another instance of this editor on the same page.
                valueRadioButton.GroupName = UniqueID;
                valueRadioButton.Text = title;
                // Buttons are created disabled, so they render inactive unless code outside this
                // class enables them.
                valueRadioButton.Enabled = false;
            }

            event EventHandler IControl.Init
            {
                add { Init += value; }
                remove { Init -= value; }
            }

            event EventHandler IControl.Load
            {
                add { Load += value; }
                remove { Load -= value; }
            }

            event EventHandler IControl.PreRender
            {
                add { PreRender += value; }
                remove { PreRender -= value; }
            }
        }
    }
}
