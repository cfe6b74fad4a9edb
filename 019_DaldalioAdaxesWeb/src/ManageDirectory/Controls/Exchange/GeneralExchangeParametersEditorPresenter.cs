/*
 * Moves Exchange mail settings between an IAdmExchangeMailParameters object and a web form,
 * handling contact and group subtypes where the object implements them. ConfigureVisibility shows
 * or hides each row from the configuration and the mail parameter type, and rebuilds the custom
 * attribute editors. ApplyAccessControlRestrictions enables each input only when its operation is
 * allowed. LoadFromParametersCore copies values into the controls, and SaveToParametersCore copies
 * back only values whose row is visible and whose control is enabled. A save therefore depends on
 * the Visible and Enabled flags set by the other two methods, so those must run first for their
 * limits to take effect.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Presenter for the general Exchange tab; all control access goes through the
    /// _IGeneralExchangeParametersEditor view defined below.
    /// </summary>
    public class GeneralExchangeParametersEditorPresenter : ExchangeParametersEditorPresenter
    {
        /// <summary>
        /// Compared with COMException.ErrorCode in the Fill methods; unchecked lets a hex literal
        /// above int.MaxValue be stored as the negative int that ErrorCode returns.
        /// </summary>
        private const int PropertyNotFoundErrorCode = unchecked((int) 0x8000500D);

        /// <summary>
        /// The view is stored by the base class; the View property below casts it back to this
        /// interface, which is the only type this constructor accepts.
        /// </summary>
        public GeneralExchangeParametersEditorPresenter(_IGeneralExchangeParametersEditor view)
            : base(view)
        {
        }

        /// <summary>
        /// Writes form values into parameters; a null argument is ignored here, whereas
        /// LoadFromParametersCore throws on null.
        /// </summary>
        protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }

            // The Visible and Enabled gate keeps fields the configuration hid, or the user may not
            // edit, from being written with whatever the control happens to hold.
            if (View.AliasRow.Visible && View.AliasTextBox.Enabled)
            {
                parameters.Alias = View.AliasTextBox.Text;
            }

            if (View.SimpleDisplayNameRow.Visible && View.SimpleDisplayNameTextBox.Enabled)
            {
                parameters.SimpleDisplayName = View.SimpleDisplayNameTextBox.Text;
            }

            if (View.HideFromAddressListRow.Visible && View.HideFromAddressListCheckBox.Enabled)
            {
                parameters.HiddenFromExchangeAddressList = View.HideFromAddressListCheckBox.Checked;
            }

            // Custom attributes are gated only on the editor's visibility; there is no Enabled
            // check.
            if (View.CustomAttributesEditor.Visible)
            {
                // Modifications are keyed by attribute name, matching the names that
                // BuildAttributeName produces for each index.
                IDictionary<string, PropertyModification> changedAttributes =
                    View.CustomAttributesEditor.GetModifications();

                // The range is inclusive at both ends, so every index from MinIndex through
                // MaxIndex is checked.
                for (int i = parameters.CustomAttributes.MinIndex;
                     i <= parameters.CustomAttributes.MaxIndex;
                     i++)
                {
                    string attributeName = parameters.CustomAttributes.BuildAttributeName(i);
                    PropertyModification modification;
                    // Only attributes present in the modifications are written; any other custom
                    // attribute keeps its current value.
                    if (changedAttributes.TryGetValue(attributeName, out modification))
                    {
                        // Only the first value is used; a null or empty values array means the
                        // attribute was cleared.
                        object[] values = modification.Values;
                        var attributeValue = values == null || values.Length == 0
                                                 ? null
                                                 : (string) values[0];

                        // An empty string is turned into null, so clearing a text box and removing
                        // all values both write null.
                        if (string.IsNullOrEmpty(attributeValue))
                        {
                            attributeValue = null;
                        }

                        parameters.CustomAttributes.SetCustomAttribute(i, attributeValue);
                    }
                }
            }

            // These settings exist only on contact parameters; the as-cast skips them for other
            // types.
            var contactParameters = parameters as IAdmExchangeMailContactParameters;
            if (contactParameters != null)
            {
                if (View.UseMapiRichTextFormatRow.Visible && View.UseMapiRichTextFormatList.Enabled)
                {
                    contactParameters.UseMapiRichTextFormat = View.UseMapiRichTextFormatList.Value;
                }
            }

            // Group-only settings; for mailboxes and contacts this cast yields null and the block
            // is skipped.
            var groupParameters = parameters as IAdmExchangeMailGroupParameters;
            if (groupParameters != null)
            {
                if (View.SendOofMessageToOriginatorRow.Visible && View.SendOofMessageToOriginatorCheckBox.Enabled)
                {
                    groupParameters.SendOofMessageToOriginator = View.SendOofMessageToOriginatorCheckBox.Checked;
                }

                // The two flags are written independently; DoNotSendRadioButton is never read, so
                // choosing it leaves both buttons unchecked and writes false to each enabled flag.
                if (View.DeliveryReportsEditorRow.Visible)
                {
                    if (View.DeliveryReportsEditor.ManagerRadioButton.Enabled)
                    {
                        groupParameters.ReportToManager = View.DeliveryReportsEditor.ManagerRadioButton.Checked;
                    }

                    if (View.DeliveryReportsEditor.OriginatorRadioButton.Enabled)
                    {
                        groupParameters.ReportToOriginator = View.DeliveryReportsEditor.OriginatorRadioButton.Checked;
                    }
                }

                if (View.ExpansionServerRow.Visible && View.ExpansionServerEditor.Enabled)
                {
                    // An empty editor value writes null, which clears the expansion server instead
                    // of leaving the old one.
                    AdmObjectReference expansionServerReference = null;
                    if (!string.IsNullOrEmpty(View.ExpansionServerEditor.Value))
                    {
                        expansionServerReference = new AdmObjectReference(View.ExpansionServerEditor.Value);
                    }
                    groupParameters.ExpansionServer = expansionServerReference;
                }
            }
        }

        /// <summary>
        /// Fills every control from parameters; the subtype-specific fills run only when the object
        /// implements the contact or group interface.
        /// </summary>
        protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
        {
            if (parameters == null)
            {
                throw new System.ArgumentNullException("parameters");
            }

            // Only these three fills tolerate the property-not-found COM error; an error in the
            // other fills propagates.
            FillAliasTextBox(parameters);
            FillSimpleDisplayNameTextBox(parameters);
            FillHideFromExAddrListCheckBox(parameters);
            // Loads the recipient's directory properties first, then overwrites the custom
            // attribute values from parameters.
            FillCustomAttributesEditor(parameters);

            var contactParameters = parameters as IAdmExchangeMailContactParameters;
            if (contactParameters != null)
            {
                FillUseMapiRichTextFormatList(contactParameters);
            }

            var groupParameters = parameters as IAdmExchangeMailGroupParameters;
            if (groupParameters != null)
            {
                FillExpansionServerRows(groupParameters);
                FillSendOofMessageToOriginatorCheckBox(groupParameters);
                FillDeliveryReportsEditor(groupParameters);
            }
        }

        /// <summary>
        /// Decides which rows are shown; both arguments are required.
        /// </summary>
        protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement,
                                                    MailParametersInfo mailParamsInfo)
        {
            if (configurationElement == null)
            {
                throw new System.ArgumentNullException("configurationElement");
            }

            if (mailParamsInfo == null)
            {
                throw new System.ArgumentNullException("mailParamsInfo");
            }

            // The base class runs first, then this override sets each row explicitly to shown or
            // hidden.
            base.ConfigureVisibility(configurationElement, mailParamsInfo);

            ExchangePropertyGeneralSettingsElement generalConfigurationElement = configurationElement.General;

            // At most one of these flags is true; for any other type all three are false, and only
            // the alias, hide-from-list and custom attribute parts can appear.
            bool isTypeGroup = mailParamsInfo.MailParameterType ==
                               ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP;
            bool isTypeContact = mailParamsInfo.MailParameterType ==
                                 ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT;
            bool isTypeMailbox = mailParamsInfo.MailParameterType ==
                                 ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX;

            // Records whether any ordinary row is shown, which later decides how the custom
            // attribute section is presented.
            bool hasVisibleSections = false;

            if (generalConfigurationElement.AliasEnabled)
            {
                View.AliasRow.Visible = true;
                hasVisibleSections = true;
            }
            else
            {
                View.AliasRow.Visible = false;
            }

            // Simple display name applies to groups and mailboxes only, and also needs the
            // configuration switch.
            if ((isTypeGroup || isTypeMailbox) && generalConfigurationElement.SimpleDisplayNameEnabled)
            {
                View.SimpleDisplayNameRow.Visible = true;
                hasVisibleSections = true;
            }
            else
            {
                View.SimpleDisplayNameRow.Visible = false;
            }

            if (generalConfigurationElement.HideFromExAddressListEnabled)
            {
                View.HideFromAddressListRow.Visible = true;
                hasVisibleSections = true;
            }
            else
            {
                View.HideFromAddressListRow.Visible = false;
            }

            // Out-of-office, expansion server and delivery report rows are group-only.
            if (isTypeGroup && generalConfigurationElement.SendOofMsgToOriginatorEnabled)
            {
                View.SendOofMessageToOriginatorRow.Visible = true;
                hasVisibleSections = true;
            }
            else
            {
                View.SendOofMessageToOriginatorRow.Visible = false;
            }

            if (isTypeGroup && generalConfigurationElement.ExpansionServerEnabled)
            {
                View.ExpansionServerRow.Visible = true;
                hasVisibleSections = true;
            }
            else
            {
                View.ExpansionServerRow.Visible = false;
            }

            if (isTypeGroup && generalConfigurationElement.SendDeliveryReportsEnabled)
            {
                View.DeliveryReportsEditorRow.Visible = true;
                hasVisibleSections = true;
            }
            else
            {
                View.DeliveryReportsEditorRow.Visible = false;
            }

            // The MAPI rich text row is for contacts only.
            if (isTypeContact && generalConfigurationElement.MapiRichTextFormatEnabled)
            {
                View.UseMapiRichTextFormatRow.Visible = true;
                hasVisibleSections = true;
            }
            else
            {
                View.UseMapiRichTextFormatRow.Visible = false;
            }

            if (generalConfigurationElement.CustomAttributesEnabled)
            {
                View.CustomAttributesEditor.Visible = true;

                // If other rows are shown, the custom section starts collapsed; if it is the only
                // content it is kept always visible, so the tab is not left looking empty.
                if (hasVisibleSections)
                {
                    View.CustomAttributesEditor.HiddenByDefaultSections.Add(View.CustomAttributesSection);
                }
                else
                {
                    View.CustomAttributesEditor.AlwaysVisibleSections.Add(View.CustomAttributesSection);
                }

                // Clearing first keeps repeated calls from adding a second set of editors.
                View.CustomAttributesSection.Editors.Clear();

                // A new mailbox parameters object is used only for its index range and attribute
                // names, whatever mailParamsInfo type is being edited.
                IAdmExchangeMailParameters parameters = new AdmExchangeMailboxParameters();
                for (int i = parameters.CustomAttributes.MinIndex;
                     i <= parameters.CustomAttributes.MaxIndex;
                     i++)
                {
                    string attributeName = parameters.CustomAttributes.BuildAttributeName(i);

                    IPropertyEditor editor = View.CustomAttributesSection.Editors.CreateEditor(attributeName, true);
                    // The ID is the index as an invariant-culture string, e.g. index 5 gives "5",
                    // so IDs do not depend on the server culture.
                    editor.ID = i.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    View.CustomAttributesSection.Editors.Add(editor);
                }
            }
            else
            {
                View.CustomAttributesEditor.Visible = false;
            }
        }

        /// <summary>
        /// Validates the set, lets the base class apply its restrictions, then enables this tab's
        /// controls.
        /// </summary>
        protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
            if (allowedOperations == null)
            {
                throw new System.ArgumentNullException("allowedOperations");
            }

            base.ApplyAccessControlRestrictions(allowedOperations);

            ConfigEditPermission(allowedOperations);
        }

        /// <summary>
        /// Hides the base View with the typed interface; the cast holds because the constructor
        /// accepts only this type.
        /// </summary>
        protected _IGeneralExchangeParametersEditor View
        {
            get { return (_IGeneralExchangeParametersEditor) base.View; }
        }

        /// <summary>
        /// Enables each input only if its matching operation is in the set; absent operations
        /// disable the control.
        /// </summary>
        private void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters)
        {
            View.AliasTextBox.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_ALIAS);
            // Each validator follows its text box, so a disabled field is not validated.
            View.AliasValidator.Enabled = View.AliasTextBox.Enabled;

            View.SimpleDisplayNameTextBox.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SIMPLE_DISPLAY_NAME);
            View.SimpleDisplayNameValidator.Enabled = View.SimpleDisplayNameTextBox.Enabled;

            View.HideFromAddressListCheckBox.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_HIDDEN_FROM_EXCHANGE_ADDRESS_LIST);
            View.UseMapiRichTextFormatList.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILUSER_USE_MAPI_RICHTEXT_FORMAT);
            View.SendOofMessageToOriginatorCheckBox.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_OOF_MESSAGE_TO_ORIGINATOR);
            View.DeliveryReportsEditor.ManagerRadioButton.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_MANAGER);
            View.DeliveryReportsEditor.OriginatorRadioButton.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_ORIGINATOR);
            // DoNotSend is enabled when either report option is editable; it is never disabled
            // here, so otherwise it keeps its previous state.
            if (View.DeliveryReportsEditor.ManagerRadioButton.Enabled ||
                View.DeliveryReportsEditor.OriginatorRadioButton.Enabled)
            {
                View.DeliveryReportsEditor.DoNotSendRadioButton.Enabled = true;
            }
            View.ExpansionServerEditor.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILGROUP_EXPANSION_SERVER);
        }

        /// <summary>
        /// The alias is read inside a try block; the property-not-found code is swallowed and the
        /// text box keeps its previous text.
        /// </summary>
        private void FillAliasTextBox(IAdmExchangeMailParameters parameters)
        {
            try
            {
                View.AliasTextBox.Text = parameters.Alias;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Any other COM error code is rethrown with its original stack.
                if (ex.ErrorCode != PropertyNotFoundErrorCode)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as FillAliasTextBox, for the simple display name.
        /// </summary>
        private void FillSimpleDisplayNameTextBox(IAdmExchangeMailParameters parameters)
        {
            try
            {
                View.SimpleDisplayNameTextBox.Text = parameters.SimpleDisplayName;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode != PropertyNotFoundErrorCode)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern for the hide-from-address-list flag; on the swallowed error the check box
        /// keeps its prior state.
        /// </summary>
        private void FillHideFromExAddrListCheckBox(IAdmExchangeMailParameters parameters)
        {
            try
            {
                View.HideFromAddressListCheckBox.Checked = parameters.HiddenFromExchangeAddressList;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode != PropertyNotFoundErrorCode)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// There is no COM error handling here, unlike the first three fills.
        /// </summary>
        private void FillUseMapiRichTextFormatList(IAdmExchangeMailContactParameters parameters)
        {
            ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM value = parameters.UseMapiRichTextFormat;
            View.UseMapiRichTextFormatList.Value = value;
        }

        /// <summary>
        /// Passes the group's expansion server reference to the selector editor for display.
        /// </summary>
        private void FillExpansionServerRows(IAdmExchangeMailGroupParameters parameters)
        {
            IAdmObjectReference expansionServer = parameters.ExpansionServer;
            View.ExpansionServerEditor.DisplayObject(expansionServer);
        }

        /// <summary>
        /// Turns the group's two report flags into the three radio buttons.
        /// </summary>
        private void FillDeliveryReportsEditor(IAdmExchangeMailGroupParameters parameters)
        {
            // Multiple selection is enabled before the buttons are set, in the one case where both
            // flags are true.
            if (parameters.ReportToManager && parameters.ReportToOriginator)
            {
                View.DeliveryReportsEditor.EnableMultipleSelection();
            }

            View.DeliveryReportsEditor.ManagerRadioButton.Checked = parameters.ReportToManager;
            View.DeliveryReportsEditor.OriginatorRadioButton.Checked = parameters.ReportToOriginator;
            // Example: both flags false leaves both buttons unchecked, so DoNotSend is checked; if
            // either flag is true, DoNotSend is not changed.
            if (!View.DeliveryReportsEditor.ManagerRadioButton.Checked &&
                !View.DeliveryReportsEditor.OriginatorRadioButton.Checked)
            {
                View.DeliveryReportsEditor.DoNotSendRadioButton.Checked = true;
            }
        }

        private void FillSendOofMessageToOriginatorCheckBox(IAdmExchangeMailGroupParameters mailParameters)
        {
            View.SendOofMessageToOriginatorCheckBox.Checked = mailParameters.SendOofMessageToOriginator;
        }

        /// <summary>
        /// Fetches all attributes ("*") plus the calculated attribute names into the recipient's
        /// directory object; the set ignores case, so names differing only in case are fetched
        /// once.
        /// </summary>
        private void FillCustomAttributesEditor(IAdmExchangeMailParameters parameters)
        {
            var attributeNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            attributeNames.Add("*");
            attributeNames.UnionWith(Daldalio.Adaxes.Ldap.AttributeNames.AdaxesCalculatedAttributes);

            View.Recipient.DirectoryObject.FetchProperties(attributeNames);

            IAdmExchangeCustomAttributes customAttributes = parameters.CustomAttributes;
            // For each index in the inclusive range, the value from parameters replaces the
            // fetched property of the same name.
            for (int i = customAttributes.MinIndex; i <= customAttributes.MaxIndex; i++)
            {
                string attributeName = customAttributes.BuildAttributeName(i);
                string attributeValue = customAttributes.GetCustomAttribute(i);

                View.Recipient.DirectoryObject.SetPropertyValue(attributeName, attributeValue);
            }

            // Reloads the form view so its editors pick up the values just set.
            View.CustomAttributesEditor.ReloadData();
        }

        /// <summary>
        /// Contract the view must implement: rows whose Visible flag is driven by
        /// ConfigureVisibility, the inputs gated by Enabled, and the custom attribute form.
        /// </summary>
        public interface _IGeneralExchangeParametersEditor : IExchangeParametersEditor
        {
            ITableRow AliasRow
            {
                get;
            }

            ITableRow SimpleDisplayNameRow
            {
                get;
            }

            ITableRow HideFromAddressListRow
            {
                get;
            }

            ITableRow UseMapiRichTextFormatRow
            {
                get;
            }

            ITableRow DeliveryReportsEditorRow
            {
                get;
            }

            ITableRow SendOofMessageToOriginatorRow
            {
                get;
            }

            ITableRow ExpansionServerRow
            {
                get;
            }

            ITextBox AliasTextBox
            {
                get;
            }

            ITextBox SimpleDisplayNameTextBox
            {
                get;
            }

            ICheckBox HideFromAddressListCheckBox
            {
                get;
            }

            ICheckBox SendOofMessageToOriginatorCheckBox
            {
                get;
            }

            _IMapiRichFormatList UseMapiRichTextFormatList
            {
                get;
            }

            _IDeliveryReportsEditor DeliveryReportsEditor
            {
                get;
            }

            IDirectoryObjectFormView CustomAttributesEditor
            {
                get;
            }

            ISelectObjectTextBox ExpansionServerEditor
            {
                get;
            }

            IDirectoryObjectFormViewPropertiesSection CustomAttributesSection
            {
                get;
            }

            BaseValidator AliasValidator
            {
                get;
            }

            BaseValidator SimpleDisplayNameValidator
            {
                get;
            }
        }

        /// <summary>
        /// Panel with the three delivery-report radio buttons read and written by the presenter.
        /// </summary>
        public interface _IDeliveryReportsEditor : IPanel
        {
            IRadioButton ManagerRadioButton
            {
                get;
            }

            IRadioButton OriginatorRadioButton
            {
                get;
            }

            IRadioButton DoNotSendRadioButton
            {
                get;
            }

            /// <summary>
            /// Called by FillDeliveryReportsEditor before both the manager and originator buttons
            /// are checked.
            /// </summary>
            void EnableMultipleSelection();
        }

        /// <summary>
        /// Drop-down that exposes its selection as the MAPI rich text format enum, used in both
        /// load and save.
        /// </summary>
        public interface _IMapiRichFormatList : IDropDownList
        {
            ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM Value
            {
                get;
                set;
            }
        }
    }
}
