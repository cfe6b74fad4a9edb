/*
 * Abstract base for web editors of a recipient's Exchange mail parameters, with two nested panels
 * for delivery and message-size restrictions. Each editor wraps its content in an errorable panel,
 * and the presenter reads and sets that panel's error message. LoadFromParameters and
 * SaveToParameters are passed on to the presenter. Subclasses add their controls to ContentPanel
 * and use the helpers for property tables, title panels, validators and callouts. The nested
 * editors rely on an order of calls: ConfigVisibility shows sections, ConfigEditPermission enables
 * them, DisplayParameters fills them, and SetParameters writes back only sections that are both
 * visible and enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using BaseValidator = Daldalio.Adaxes.Web.UI.Common.Controls.BaseValidator;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = System.Web.UI.WebControls.Table;
using TableCell = System.Web.UI.WebControls.TableCell;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public abstract class ExchangeParametersEditor 
        : ViewPanel, IExchangeParametersEditor, ExchangeParametersEditorPresenter._IExchangeParametersEditor
    {
        /// <summary>
        /// Outer child that holds both the error message and the content panel. It is created in
        /// CreateChildControls, so read it only after EnsureChildControls.
        /// </summary>
        private ErrorablePanel errorablePanel;

        private ExchangeRecipient recipient;
        private ExchangePropertiesElement configurationElement;
        private string exchangeValidationGroup;
        private string title;

        public ExchangeRecipient Recipient
        {
            get
            {
                return recipient;
            }
            set
            {
                // Null is rejected, so Recipient is never null once it has been set; before the
                // first set it is still null.
                if ((object)value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Casting to object forces a reference comparison and bypasses any == overload.
                // Assigning the same instance again does not call NotifyRecipientChanged.
                if ((object)recipient != (object)value)
                {
                    recipient = value;
                    NotifyRecipientChanged();
                }
            }
        }

        public virtual ExchangePropertiesElement ConfigurationElement
        {
            get
            {
                return configurationElement;
            }
            set
            {
                configurationElement = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Overridable hook that does nothing in this class.
        /// </summary>
        public virtual void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
        {
        }

        protected Panel ContentPanel
        {
            get
            {
                // Runs CreateChildControls if needed, so errorablePanel exists. When this is
                // called from inside a subclass's CreateChildControls, the base call there must
                // already have run.
                EnsureChildControls();
                return errorablePanel.ContentPanel; 
            }
        }

        /// <summary>
        /// Subclasses supply the presenter, and this cast requires it to be an
        /// ExchangeParametersEditorPresenter or a derived type; anything else throws
        /// InvalidCastException.
        /// </summary>
        public void LoadFromParameters(IAdmExchangeMailParameters parameters)
        {
            ((ExchangeParametersEditorPresenter)Presenter).LoadFromParameters(parameters);
        }

        public void SaveToParameters(IAdmExchangeMailParameters parameters)
        {
            ((ExchangeParametersEditorPresenter)Presenter).SaveToParameters(parameters);
        }

        string ExchangeParametersEditorPresenter._IExchangeParametersEditor.LoadParametersError
        {
            get
            {
                // The presenter's load-error text is stored in the errorable panel, so reading or
                // writing it builds the child controls on demand.
                EnsureChildControls();
                return errorablePanel.ErrorMessage;
            }
            set
            {
                EnsureChildControls();
                errorablePanel.ErrorMessage = value;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            errorablePanel = new ErrorablePanel();
            // Added after the base class's children. Everything subclasses put in ContentPanel
            // ends up inside this panel.
            this.Controls.Add(errorablePanel);
        }

        protected const int IconWidthSmall = 16;
        private const string DefaultCssClass = "exPropertyEditor";
        private const string PropertiesTableCssClass = "exPropertyEditor-propsTable";
        private const string NameCellCssClass = "exPropertyEditor-nameCell";
        private const string ValueCellCssClass = "exPropertyEditor-valueCell";

        protected const string SelectObjectListBoxCssClass = "exPropertyEditor-selectObjListBoxPnl";
        protected const string DescriptionLabelCssClass = "exPropertyEditor-descriptionLabel";

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }
            base.BuildCssClass(cssClassBuilder);
            // Keeps the base classes and appends exPropertyEditor, so editors derived from this
            // class share that styling class.
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }

        private const string dataTitleAttribute = "data-title";

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Queues data-title with the current Title for the editor's own begin tag, next to the
            // attributes the base class adds, so Title must be set before rendering.
            writer.AddAttribute(dataTitleAttribute, title);

            base.AddAttributesToRender(writer);
        }

        /// <summary>
        /// Read by AddValidator when each validator is created. Changing it later does not update
        /// validators that were already added.
        /// </summary>
        public string ExchangeValidationGroup
        {
            get { return exchangeValidationGroup; }
            set { exchangeValidationGroup = value; }
        }
        /// <summary>
        /// Called by the Recipient setter only when a different instance is assigned.
        /// </summary>
        protected virtual void NotifyRecipientChanged()
        {

        }
        /// <summary>
        /// New table with the shared properties-table class; rows come from
        /// CreatePropertyEditorRow.
        /// </summary>
        protected static Table CreateExchangePropertiesTable()
        {
            return new Table() { CssClass = PropertiesTableCssClass };
        }

        /// <summary>
        /// controlToValidate must already have its ID, because the validator's ID and its target
        /// are built from it. For example, a control with ID MaxSize gets validator MaxSizeCustVal
        /// pointing at MaxSize. Display None keeps the message out of the page flow, so pair this
        /// with AddCalloutExtender. The validator is added to this editor's Controls, not next to
        /// the validated control.
        /// </summary>
        protected void AddValidator(Control controlToValidate, BaseValidator validator, string errorMessage)
        {
            if (controlToValidate == null)
            {
                throw new ArgumentNullException();
            }
            if (validator == null)
            {
                throw new ArgumentNullException("validator");
            }

            validator.ID = controlToValidate.ID + "CustVal";
            validator.ControlToValidate = controlToValidate.ID;
            validator.Display = ValidatorDisplay.None;
            validator.SetFocusOnError = true;
            validator.ErrorMessage = errorMessage;
            validator.ValidationGroup = exchangeValidationGroup;
            Controls.Add(validator);
        }
        /// <summary>
        /// Call this after AddValidator, since the callout's ID and target come from validator.ID.
        /// Following the example above, MaxSizeCustVal gets callout MaxSizeCustVal_Ex, which is 300
        /// pixels wide.
        /// </summary>
        protected void AddCalloutExtender(BaseValidator validator)
        {

            ValidatorCalloutExtender validatorCallout = new ValidatorCalloutExtender();
            validatorCallout.ID = validator.ID + "_Ex";
            validatorCallout.TargetControlID = validator.ID;
            validatorCallout.Width = new Unit(300, UnitType.Pixel);
            Controls.Add(validatorCallout);
        }

        protected static TitlePanel CreateTitlePanel(string titleString, bool separator)
        {
            TitlePanel panel = new TitlePanel();
            if (separator)
            {
                // The leading space makes separatorTitle an extra class after whatever CssClass
                // the TitlePanel already has.
                panel.CssClass += " separatorTitle";
            }
            panel.Title = titleString;
            return panel;
        }

        protected static TableRow CreatePropertyEditorRow(string propertyName, Control editControl)
        {
            // Wraps the plain name in a new Label and passes it to the Label overload.
            return CreatePropertyEditorRow(new Label() { Text = propertyName }, editControl);
        }

        /// <summary>
        /// Builds a two-cell row: the name label in a name-cell cell and the edit control in a
        /// value-cell cell. The caller adds the row to a table, for example one from
        /// CreateExchangePropertiesTable.
        /// </summary>
        protected static TableRow CreatePropertyEditorRow(Label propertyNameTitleLabel, Control editControl)
        {
            TableRow row = new TableRow();

            TableCell namesCell = new TableCell();
            row.Cells.Add(namesCell);
            namesCell.Controls.Add(propertyNameTitleLabel);
            namesCell.CssClass = NameCellCssClass;

            TableCell valuesCell = new TableCell();
            row.Cells.Add(valuesCell);
            valuesCell.Controls.Add(editControl);
            valuesCell.CssClass = ValueCellCssClass;

            return row;
        }
        #region internal classes
        /// <summary>
        /// Edits who may and may not send to the recipient, in two sections. The accept section has
        /// radio buttons for all senders, organisation senders or listed senders, plus a sender
        /// list. The reject section has a sender list filled through the SelectObject.aspx dialog.
        /// </summary>
        protected class DeliveryRestrictionsEditor
            : Web.UI.Common.Controls.Panel, IDeliveryRestrictionsEditor
        {
            private const string DefaultCssClass = "delRestrictEdit";
            private const string AcceptPanelCssClass = "delRestrictEdit-acceptPnl";
            private const string RejectPanelCssClass = "delRestrictEdit-rejectPnl";

            private Web.UI.Common.Controls.Panel acceptMessageFromPanel;
            private Web.UI.Common.Controls.Panel rejectMessageFromPanel;

            private AcceptMessagesFromControl acceptMessagesFromControl;
            private SelectDirectoryObjectListBox rejectMessageFromListBox;

            /// <summary>
            /// Shows each section only when the configuration enables it, and hides the whole
            /// editor when neither is enabled. For example, accept enabled and reject disabled
            /// shows only the accept panel and leaves the editor visible.
            /// </summary>
            public void ConfigVisibility(ExchangePropertyDeliveryManagementElement deliveryManagementElement)
            {
                EnsureChildControls();

                bool visible = false;

                if (deliveryManagementElement.AcceptMessagesFromEnabled)
                {
                    acceptMessageFromPanel.Visible = true;
                    visible = true;
                }
                else
                {
                    acceptMessageFromPanel.Visible = false;
                }

                if (deliveryManagementElement.RejectMessagesFromEnabled)
                {
                    rejectMessageFromPanel.Visible = true;
                    visible = true;
                }
                else
                {
                    rejectMessageFromPanel.Visible = false;
                }

                Visible = visible;
            }

            /// <summary>
            /// Each control is enabled only when its matching operation is in the set. An empty set
            /// disables both, and SetParameters then leaves both lists unchanged.
            /// </summary>
            public void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters)
            {
                EnsureChildControls();

                acceptMessagesFromControl.Enabled =
                    allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ACCEPT_MESSAGES_ONLY_FROM);
                rejectMessageFromListBox.Enabled =
                    allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_REJECT_MESSAGES_FROM);
            }

            public void DisplayParameters(IAdmExchangeMessageDeliveryRestrictions deliveryRestrictions)
            {
                EnsureChildControls();

                // Skips any section hidden by ConfigVisibility.
                if (acceptMessageFromPanel.Visible)
                {
                    DirectoryObjectReference[] acceptMsg =
                        DirectoryObjectReference.GetDirectoryObjectReferences(deliveryRestrictions.AcceptMessagesOnlyFrom);

                    // Picks one radio button from the stored data. A non-empty accept list selects
                    // senders in list. An empty list with RequireSenderAuthentication true selects
                    // organisation senders. Otherwise all senders is selected; for example, an
                    // empty list with authentication false checks AllSendersRadioButton.
                    if (acceptMsg.Length > 0)
                    {
                        acceptMessagesFromControl.SendersInListRadioButton.Checked = true;
                        acceptMessagesFromControl.ListBox.LoadItems(acceptMsg);
                    }
                    else if (deliveryRestrictions.RequireSenderAuthentication)
                    {
                        acceptMessagesFromControl.SendersInOrganisationRadioButton.Checked = true;
                    } 
                    else
                    {
                        acceptMessagesFromControl.AllSendersRadioButton.Checked = true;
                    }
                }

                if (rejectMessageFromPanel.Visible)
                {
                    DirectoryObjectReference[] rejectMsg =
                        DirectoryObjectReference.GetDirectoryObjectReferences(deliveryRestrictions.RejectMessagesFrom);
                    rejectMessageFromListBox.LoadItems(rejectMsg);
                }
            }

            public void SetParameters(IAdmExchangeMessageDeliveryRestrictions deliveryRestrictions)
            {
                EnsureChildControls();

                // Writes back only sections that are visible and enabled, so hidden or read-only
                // parts of the restrictions object stay as they were.
                if (acceptMessageFromPanel.Visible && acceptMessagesFromControl.Enabled)
                {
                    IAdmObjectReferenceModificationCollection referenceList = deliveryRestrictions.AcceptMessagesOnlyFrom;
                    // With the list option, the saved list carries the choice and
                    // RequireSenderAuthentication is left unchanged. With either other option, the
                    // accept list is emptied and the flag is set to true for organisation senders
                    // or false for all senders.
                    if (acceptMessagesFromControl.SendersInListRadioButton.Checked)
                    {
                        acceptMessagesFromControl.ListBox.SaveItems(referenceList);
                    }
                    else
                    {
                        referenceList.Clear();
                        if (acceptMessagesFromControl.SendersInOrganisationRadioButton.Checked)
                        {
                            deliveryRestrictions.RequireSenderAuthentication = true;
                        }

                        if (acceptMessagesFromControl.AllSendersRadioButton.Checked)
                        {
                            deliveryRestrictions.RequireSenderAuthentication = false;
                        }
                    }
                    // The edited collection is assigned back through the property setter instead
                    // of relying only on changes made in place.
                    deliveryRestrictions.AcceptMessagesOnlyFrom = referenceList;
                }

                if (rejectMessageFromPanel.Visible && rejectMessageFromListBox.Enabled)
                {
                    IAdmObjectReferenceModificationCollection referenceList = deliveryRestrictions.RejectMessagesFrom;
                    rejectMessageFromListBox.SaveItems(referenceList);
                    deliveryRestrictions.RejectMessagesFrom = referenceList;
                }
            }

            protected override void CreateChildControls()
            {
                base.CreateChildControls();

                // The accept panel is built before the reject panel, which fixes their order on
                // the page. The helpers called here also set the control fields that the other
                // members use, which is why those members call EnsureChildControls first.
                acceptMessageFromPanel = new Web.UI.Common.Controls.Panel();
                Controls.Add(acceptMessageFromPanel);
                AddAcceptMessageFromListBox(acceptMessageFromPanel);
                acceptMessageFromPanel.CssClass = AcceptPanelCssClass;

                rejectMessageFromPanel = new Web.UI.Common.Controls.Panel();
                Controls.Add(rejectMessageFromPanel);
                AddRejectMessageFromListBox(rejectMessageFromPanel);
                rejectMessageFromPanel.CssClass = RejectPanelCssClass;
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

            public string ValidationGroup
            {
                get
                {
                    EnsureChildControls();
                    // Only the accept-senders control carries this validation group.
                    return acceptMessagesFromControl.ValidationGroup;
                }
                set
                {
                    EnsureChildControls();
                    acceptMessagesFromControl.ValidationGroup = value;
                }
            }

            public BoundDirectoryObjectInfo TargetObject
            {
                set
                {
                    EnsureChildControls();
                    // Write-only; the accept and reject lists receive the same target object.
                    acceptMessagesFromControl.TargetObject = value;
                    rejectMessageFromListBox.TargetObject = value;
                }
            }

            public int TableWidth
            {
                set
                {
                    EnsureChildControls();
                    // Gives both list boxes the same width, as SetListBoxesWidth does, replacing
                    // the 420 set when they were created.
                    rejectMessageFromListBox.TableWidth = value;
                    acceptMessagesFromControl.ListBox.TableWidth = value;
                }
            }

            public void SetListBoxesWidth(int width)
            {
                EnsureChildControls();
                acceptMessagesFromControl.ListBox.TableWidth = width;
                rejectMessageFromListBox.TableWidth = width;
            }

            public void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
            {
                EnsureChildControls();
                acceptMessagesFromControl.ApplyExchangeVersionRestrictions(exchangeVersion);
                // Exchange Online selects the o365 filter variant; any other version restores the
                // default filter also set in AddRejectMessageFromListBox.
                if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
                {
                    rejectMessageFromListBox.LdapFilter = "o365mailrecipientsinexchange";
                }
                else
                {
                    rejectMessageFromListBox.LdapFilter = "mailrecipientsinexchange";
                }
            }

            private void AddAcceptMessageFromListBox(Panel panel)
            {
                Panel acceptMsgTitle = CreateTitlePanel(ManageDirectoryStrings.AcceptMessagesFrom, false);
                panel.Controls.Add(acceptMsgTitle);

                Panel acceptMsgPnl = new Panel();
                panel.Controls.Add(acceptMsgPnl);

                // The fixed ID keeps the accept control's ID the same from one request to the
                // next; its list starts at 420 by 120.
                acceptMessagesFromControl = new AcceptMessagesFromControl();
                acceptMessagesFromControl.ID = "AcceptMsgFrom";
                acceptMsgPnl.Controls.Add(acceptMessagesFromControl);

                acceptMessagesFromControl.ListBox.TableWidth = 420;
                acceptMessagesFromControl.ListBox.TableHeight = 120;

            }

            private void AddRejectMessageFromListBox(Panel panel)
            {
                Panel rejectMsgTitle = CreateTitlePanel(ManageDirectoryStrings.RejectMessagesFrom, false);
                panel.Controls.Add(rejectMsgTitle);

                Panel rejectMsgPnl = new Panel();
                panel.Controls.Add(rejectMsgPnl);

                // Configures a multi-select list fed by SelectObject.aspx, with the search not
                // limited to the current forest. It asks for objectGuid, mail and
                // userPrincipalName for each item and adds a parent column after the item-name
                // column.
                rejectMessageFromListBox = new SelectDirectoryObjectListBox();
                rejectMsgPnl.Controls.Add(rejectMessageFromListBox);
                rejectMessageFromListBox.DialogPage = ResolveClientUrl("~/SelectObject.aspx");
                rejectMessageFromListBox.DialogMultipleSelection = true;
                rejectMessageFromListBox.DialogFooterPanelVisible = true;
                rejectMessageFromListBox.SearchOnlyInCurrentForest = false;
                rejectMessageFromListBox.LdapFilter = "mailrecipientsinexchange";

                rejectMessageFromListBox.DialogTitle = ManageDirectoryStrings.SelectSenderCaption;
                rejectMessageFromListBox.PageControlTitle = ManageDirectoryStrings.SelectSenderTitle;
                rejectMessageFromListBox.TableWidth = 420;
                rejectMessageFromListBox.TableHeight = 120;
                rejectMessageFromListBox.ShowHeader = true;
                rejectMessageFromListBox.AdditionalProperties =
                    new[] {"objectGuid", "mail", "userPrincipalName"};
                rejectMessageFromListBox.EmptyListMessage = ManageDirectoryStrings.AllSendersCanSendMessagesToRecipient;
                rejectMessageFromListBox.ItemNameColumnTitle = ManageDirectoryStrings.Sender;
                ListBoxColumn parentColumn = new ListBoxColumn("parent", ManageDirectoryStrings.Parent, 1);
                rejectMessageFromListBox.Columns.Add(parentColumn);
            }
        } 

        /// <summary>
        /// Edits the maximum send and receive message sizes, each in its own panel with a size
        /// editor shown in kilobytes.
        /// </summary>
        protected class MessageSizeRestrictionsEditor : Web.UI.Common.Controls.Panel, IMessageSizeRestrictionsEditor
        {
            private const string DefaultCssClass = "msgSizeRestrictEdit";
            private const string ItemPanelCssClass = "msgSizeRestrictEdit-itemPnl";
            /// <summary>
            /// CreateNumberTextBox reads this as kilobytes, so the upper bound is 2097151 KB, one
            /// kilobyte short of 2 × 1048576 KB. The same bound applies to the send editor.
            /// </summary>
            private const int receivingMessageMaxSize = 2097151; //2 Gb
            private const int receivingMessageMinSize = 0;

            private Web.UI.Common.Controls.Panel maxSendSizePanel;
            private Web.UI.Common.Controls.Panel maxReceiveSizePanel;

            private ByteQuantifiedSizeEditor maxSendSizeTextBox;
            private ByteQuantifiedSizeEditor maxReceiveSizeTextBox;

            public void ConfigVisibility(ExchangePropertyMessageSizeRestrictionsElement configElement)
            {
                EnsureChildControls();

                // Same pattern as the delivery editor: each size panel follows its configuration
                // flag, and the editor hides itself when both flags are off.
                bool visible = false;
                if (configElement.MaxReceivingMessageSizeEnabled)
                {
                    visible = true;
                    maxReceiveSizePanel.Visible = true;
                }
                else
                {
                    maxReceiveSizePanel.Visible = false;
                }

                if (configElement.MaxSendingMessageSizeEnabled)
                {
                    visible = true;
                    maxSendSizePanel.Visible = true;
                }
                else
                {
                    maxSendSizePanel.Visible = false;
                }

                Visible = visible;
            }

            /// <summary>
            /// Display the parameters in the fields
            /// </summary>
            public void DisplayParameters(IAdmExchangeMessageSizeRestrictions msgSizeRestriction)
            {
                // Needs child controls already built, as ConfigVisibility does. Both values are
                // filled whatever the panels' visibility.
                maxReceiveSizeTextBox.Value = msgSizeRestriction.MaxReceiveSize;
                maxSendSizeTextBox.Value = msgSizeRestriction.MaxSendSize;
            }

            public void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters)
            {
                // Only visible panels get their Enabled state set. A hidden panel's editor keeps
                // its earlier state, and SetParameters skips it anyway because the editor is not
                // visible. Child controls must already exist.
                if (maxReceiveSizePanel.Visible)
                {
                    maxReceiveSizeTextBox.Enabled = 
                        allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_RECEIVE_SIZE);
                }
                if (maxSendSizePanel.Visible)
                {
                    maxSendSizeTextBox.Enabled = 
                        allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MESSAGE_MAX_SEND_SIZE);
                }
            }

            /// <summary>
            /// Save the parameters from the fields
            /// </summary>
            public void SetParameters(IAdmExchangeMessageSizeRestrictions msgSizeRestriction)
            {
                // An ASP.NET control reports Visible as false when an ancestor is hidden, so this
                // check also covers a hidden size panel and a hidden editor.
                if (maxReceiveSizeTextBox.Enabled && maxReceiveSizeTextBox.Visible)
                {
                    msgSizeRestriction.MaxReceiveSize = maxReceiveSizeTextBox.Value;
                }
                if (maxSendSizeTextBox.Enabled && maxSendSizeTextBox.Visible)
                {
                    msgSizeRestriction.MaxSendSize = maxSendSizeTextBox.Value;
                }
            }

            protected override void CreateChildControls()
            {
                base.CreateChildControls();

                // The send panel is added before the receive panel, which sets their order on the
                // page; both editors use the same title text and range.
                maxSendSizePanel = new Web.UI.Common.Controls.Panel();
                Controls.Add(maxSendSizePanel);
                maxSendSizePanel.CssClass = ItemPanelCssClass;

                Panel maxSendSizeTitle = CreateTitlePanel(ManageDirectoryStrings.SendingMessageSize, false);
                maxSendSizePanel.Controls.Add(maxSendSizeTitle);

                maxSendSizeTextBox = CreateNumberTextBox(ManageDirectoryStrings.MaximumMessageSize);
                maxSendSizePanel.Controls.Add(maxSendSizeTextBox);

                maxReceiveSizePanel = new Web.UI.Common.Controls.Panel();
                Controls.Add(maxReceiveSizePanel);
                maxReceiveSizePanel.CssClass = ItemPanelCssClass;

                Panel maxReceiveSizeTitle = CreateTitlePanel(ManageDirectoryStrings.ReceivingMessageSize, false);
                maxReceiveSizePanel.Controls.Add(maxReceiveSizeTitle);

                maxReceiveSizeTextBox = CreateNumberTextBox(ManageDirectoryStrings.MaximumMessageSize);
                maxReceiveSizePanel.Controls.Add(maxReceiveSizeTextBox);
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

            public string ValidationGroup
            {
                // Write-only; both size editors get the same validation group.
                set
                {
                    EnsureChildControls();
                    maxReceiveSizeTextBox.ValidationGroup = value;
                    maxSendSizeTextBox.ValidationGroup = value;
                }
            }

            /// <summary>
            /// Each size editor shows kilobytes and accepts 0 to 2097151 KB. Values outside that
            /// range get OutsideValidRangeError as their message.
            /// </summary>
            private ByteQuantifiedSizeEditor CreateNumberTextBox(string title)
            {
                ByteQuantifiedSizeEditor editor = new ByteQuantifiedSizeEditor();
                editor.Text = title;
                editor.DisplayMode = ByteQuantifiedSizeEditorDisplayMode.KBytes;
                editor.MinValue = AdmByteQuantifiedSize.CreateFromKBytes(receivingMessageMinSize);
                editor.MaxValue = AdmByteQuantifiedSize.CreateFromKBytes(receivingMessageMaxSize);
                editor.OutOfRangeValueMessage = ManageDirectoryStrings.OutsideValidRangeError;
                return editor;
            }
        }  
        #endregion
    } 
}
