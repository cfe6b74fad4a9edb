/*
 * Builds a mailbox feature dialog where the user chooses between default protocol settings and a
 * custom message retrieval format picked from a drop-down list. CreateChildControls lays out a
 * caption, two radio buttons in one group, and the nested list. ApplyAccessControlRestrictions
 * checks the two operation values given to the constructor against an allowed set: it disables the
 * radio buttons, or records that format changes are not permitted. That recorded flag reaches the
 * browser only through BuildScriptDescriptor, so restrictions must be applied before the
 * descriptor is built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/MailboxProtocolFeatureDialog.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.MailboxProtocolFeatureDialog")]
    public class MailboxProtocolFeatureDialog : MailboxFeaturePropertiesDialog
    {
        /// <summary>
        /// The three class names below all start with this prefix, so renaming it changes every
        /// selector the dialog emits; for example, the list gets
        /// mailboxProtocolFeatureDlg-protocolList.
        /// </summary>
        private const string defaultCssClass = "mailboxProtocolFeatureDlg";
        private const string defaultProtocolRadioButtonCssClass = defaultCssClass + "-defaultProtocolRB";
        private const string customProtocolRadioButtonCssClass = defaultCssClass + "-customProtocolRB";
        private const string protocolListCssClass = defaultCssClass + "-protocolList";

        /// <summary>
        /// Operation identifiers checked against the allowed set in ApplyAccessControlRestrictions:
        /// the first governs the radio buttons and the second governs changing the retrieval
        /// format.
        /// </summary>
        private ADM_EXCHANGEOPS_ENUM changeUseDefaultsOperation;
        private ADM_EXCHANGEOPS_ENUM changeRetrieveFormatOperation;

        private RadioButton defaultProtocolRadioButton;
        private RadioButton customProtocolRadioButton;
        private ProtocolList protocolList;
        /// <summary>
        /// Starts true and is only ever cleared, never set back, by ApplyAccessControlRestrictions;
        /// BuildScriptDescriptor reads it.
        /// </summary>
        private bool protocolModificationAllowed = true;

        #region Constructor

        public MailboxProtocolFeatureDialog(ADM_EXCHANGEOPS_ENUM changeUseDefaultsOperation,
            ADM_EXCHANGEOPS_ENUM changeRetrieveFormatOperation)
        {
            this.changeUseDefaultsOperation = changeUseDefaultsOperation;
            this.changeRetrieveFormatOperation = changeRetrieveFormatOperation;
            this.DialogWidth = 500;
        }

        #endregion

        /// <summary>
        /// Builds content under the base dialog's ContentPanel, so the base call must come first.
        /// The list panel sits inside the radio button panel with its own shiftedPanel class, which
        /// nests it one level deeper than the buttons.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var caption = new Panel();
            this.ContentPanel.Controls.Add(caption);

            var label = new Label();
            caption.Controls.Add(label);
            label.Text = ManageDirectoryStrings.MailboxProtocolFeatureDialogCaption;

            var rbPanel = new Panel();
            this.ContentPanel.Controls.Add(rbPanel);
            rbPanel.CssClass = "shiftedPanel";

            this.defaultProtocolRadioButton = new RadioButton();
            this.defaultProtocolRadioButton.ID = "DefaultProtocolRB";
            this.AddRadioButton(rbPanel, this.defaultProtocolRadioButton);
            // Appended after AddRadioButton because that helper assigns CssClass outright, and a
            // class set earlier would be overwritten.
            this.defaultProtocolRadioButton.CssClass += " " + defaultProtocolRadioButtonCssClass;
            this.defaultProtocolRadioButton.Text = ManageDirectoryStrings.UseProtocolDefault;

            this.customProtocolRadioButton = new RadioButton();
            this.customProtocolRadioButton.ID = "CustomProtocolRB";
            this.AddRadioButton(rbPanel, this.customProtocolRadioButton);
            this.customProtocolRadioButton.CssClass += " " + customProtocolRadioButtonCssClass;
            this.customProtocolRadioButton.Text = ManageDirectoryStrings.CustomizeProtocolRadioButton;

            var customPropertiesPanel = new Panel();
            rbPanel.Controls.Add(customPropertiesPanel);
            customPropertiesPanel.CssClass = "shiftedPanel";

            // The list fills its items and selects the best body format in its own constructor, so
            // a fresh dialog shows that value until something else sets it.
            this.protocolList = new ProtocolList();
            this.protocolList.ID = "ProtocolList";
            customPropertiesPanel.Controls.Add(protocolList);
            this.protocolList.CssClass = protocolListCssClass;
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
                throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, "exchangeDlg");
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        protected override void BuildScriptDescriptor(System.Web.UI.ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            base.BuildScriptDescriptor(descriptor);
            // The property is emitted only when modification is denied, so an unrestricted dialog
            // sends no value for it at all.
            if (!this.protocolModificationAllowed)
            {
                descriptor.AddProperty("protocolModificationAllowed", false);
            }
        }

        /// <summary>
        /// Returns true when at least one of the two operations is allowed. For example, if only
        /// the retrieval format operation is in the set, both radio buttons are disabled, format
        /// modification stays allowed, and the result is true. If neither is present, the result is
        /// false.
        /// </summary>
        public override bool ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
            if (allowedOperations == null) throw new ArgumentNullException("allowedOperations");

            bool anyAllowed = false;
            // Needed because the radio buttons are created in CreateChildControls; without it this
            // method could run while those fields are still null.
            EnsureChildControls();
            if (!allowedOperations.Contains(this.changeUseDefaultsOperation))
            {
                this.defaultProtocolRadioButton.Enabled = false;
                this.customProtocolRadioButton.Enabled = false;
            }
            else
            {
                anyAllowed = true;
            }

            // Nothing is disabled on the server side for this case; the denial reaches the client
            // only through the flag emitted in BuildScriptDescriptor.
            if (!allowedOperations.Contains(this.changeRetrieveFormatOperation))
            {
                this.protocolModificationAllowed = false;
            }
            else
            {
                anyAllowed = true;
            }

            return anyAllowed;
        }

        public override void LoadData(IAdmExchangeMailboxFeature feature)
        {
        }
        #region Helper Methods

        /// <summary>
        /// Wraps each button in its own Panel cell inside the container, then overwrites the
        /// button's CssClass, so callers must add extra classes afterwards.
        /// </summary>
        private void AddRadioButton(Panel container, RadioButton radioButton)
        {
            var cell = new Panel();
            container.Controls.Add(cell);
            cell.Controls.Add(radioButton);
            // Using this dialog's UniqueID as the group name makes the two buttons mutually
            // exclusive while keeping them apart from the buttons of another instance of this
            // dialog on the same page.
            radioButton.GroupName = UniqueID;
            radioButton.CssClass = "radioBtn inline-block";
        }
        #endregion
        /// <summary>
        /// Drop-down whose item values are the retrieval type enum members written as
        /// invariant-culture integer strings, with localized captions; the Value property converts
        /// between the selected string and the enum.
        /// </summary>
        private class ProtocolList : DropDownList
        {
            public ProtocolList()
            {
                Items.Add(new System.Web.UI.WebControls.ListItem(ManageDirectoryStrings.Text,
                    ((int)ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                Items.Add(new System.Web.UI.WebControls.ListItem(ManageDirectoryStrings.Html,
                    ((int)ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTML).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                Items.Add(new System.Web.UI.WebControls.ListItem(ManageDirectoryStrings.HtmlAndAlternativeText,
                    ((int)ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTMLANDALTERNATIVETEXT
                        ).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                Items.Add(new System.Web.UI.WebControls.ListItem(ManageDirectoryStrings.EnrichedText,
                    ((int)ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXT).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                Items.Add(new System.Web.UI.WebControls.ListItem(ManageDirectoryStrings.EnrichedTextAndAlternativeText,
                    ((int)ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXTANDALTERNATIVETEXT
                        ).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                Items.Add(new System.Web.UI.WebControls.ListItem(ManageDirectoryStrings.BestBodyFormat,
                    ((int)ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                Items.Add(new System.Web.UI.WebControls.ListItem(ManageDirectoryStrings.TNEF,
                    ((int)ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TNEF).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                // Goes through the Value setter, so the initial selection is the best body format
                // item.
                Value = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT;
            }

            public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM Value
            {
                get
                {
                    // Matches the selected string against fixed literals instead of parsing it
                    // back to an integer.
                    switch (SelectedValue)
                    {
                        case "0":
                            return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT;
                        case "1":
                            return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTML;
                        case "2":
                            return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_HTMLANDALTERNATIVETEXT;
                        case "3":
                            return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXT;
                        case "4":
                            return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_ENRICHEDTEXTANDALTERNATIVETEXT;
                        case "5":
                            return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_BESTBODYFORMAT;
                        case "6":
                            return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TNEF;
                    }
                    // Any selected value outside the listed literals, including an empty
                    // selection, falls back to plain text.
                    return ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.ADM_EXCHANGE_MESSAGESRETRIEVALTYPE_TEXT;
                }
                set
                {
                    // Formats with the invariant culture, the same way the item values were built,
                    // so the string matches an existing item's value.
                    SelectedValue = ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
