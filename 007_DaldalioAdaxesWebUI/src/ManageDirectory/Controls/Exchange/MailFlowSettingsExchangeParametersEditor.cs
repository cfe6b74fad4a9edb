/*
 * Builds the mail-flow editing section of an Exchange parameters editor from two child editors,
 * one for message size restrictions and one for delivery restrictions, placed in the base class's
 * ContentPanel and tied to the Exchange validation group. The presenter made by CreatePresenter
 * reaches both editors only through the explicit interface properties, which call
 * EnsureChildControls so the fields are filled before being returned. When the recipient changes
 * or an Exchange version is applied, the base handling runs first and only the delivery editor is
 * then updated.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Implements the presenter's nested view interface, so the presenter can drive this control
    /// through interface types rather than the concrete editor classes.
    /// </summary>
    public class MailFlowSettingsExchangeParametersEditor : ExchangeParametersEditor,
        MailFlowSettingsExchangeParametersEditorPresenter._IMailFlowSettingsExchangeParametersEditor
    {
        /// <summary>
        /// Appended by BuildCssClass after the classes the base class adds.
        /// </summary>
        private const string DefaultCssClass = "mailFlowEditor";

        private MessageSizeRestrictionsEditor messageSizeRestrictionsEditor;
        private DeliveryRestrictionsEditor deliveryManagementEditor;

        #region IMailFlowSettingsExchangeParametersEditor Members

        /// <summary>
        /// Explicit implementation, so this property is reachable only through the presenter's
        /// interface and not as a public member of the control.
        /// </summary>
        IMessageSizeRestrictionsEditor MailFlowSettingsExchangeParametersEditorPresenter._IMailFlowSettingsExchangeParametersEditor.
            MessageSizeRestrictionsEditor
        {
            get
            {
                // EnsureChildControls runs CreateChildControls if it has not yet run, so the
                // presenter gets a built editor instead of null even if it asks early in the page
                // lifecycle.
                EnsureChildControls();
                return messageSizeRestrictionsEditor;
            }
        }

        IDeliveryRestrictionsEditor MailFlowSettingsExchangeParametersEditorPresenter._IMailFlowSettingsExchangeParametersEditor.
            DeliveryRestrictionsEditor
        {
            get
            {
                EnsureChildControls();
                return deliveryManagementEditor;
            }
        }

        #endregion

        protected override IPresenter CreatePresenter()
        {
            return new MailFlowSettingsExchangeParametersEditorPresenter(this);
        }

        protected override void CreateChildControls()
        {
            // The base runs first, and the two editors are then added after it, with the size
            // section ahead of the delivery section.
            base.CreateChildControls();
            
            // Message Size Restrictions section
            AddMessageSizeRestrictions();

            // Message Delivery Management
            deliveryManagementEditor = new DeliveryRestrictionsEditor();
            // A fixed ID keeps the child's naming stable across postbacks, so posted values and
            // view state map back to the same control.
            deliveryManagementEditor.ID = "DeliveryManageEditor";
            ContentPanel.Controls.Add(deliveryManagementEditor);
            // Both child editors share ExchangeValidationGroup, so they are validated together
            // with the rest of the Exchange editor.
            deliveryManagementEditor.ValidationGroup = ExchangeValidationGroup;
            deliveryManagementEditor.SetListBoxesWidth(500);
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                // Fails fast on a null builder before the base or HtmlUtils touch it.
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);            
        }

        protected override void NotifyRecipientChanged()
        {
            base.NotifyRecipientChanged();
            // This notification can arrive before child controls exist; without this call
            // deliveryManagementEditor would still be null.
            EnsureChildControls();

            // Only the delivery editor receives the recipient's directory object; the size editor
            // is given no target here.
            deliveryManagementEditor.TargetObject = Recipient.DirectoryObject;
        }

        public override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
        {
            base.ApplyExchangeVersionRestrictions(exchangeVersion);
            
            EnsureChildControls();

            // Version restrictions reach the delivery editor only; the size editor is left to
            // whatever the base call does.
            deliveryManagementEditor.ApplyExchangeVersionRestrictions(exchangeVersion);
        }

        private void AddMessageSizeRestrictions()
        {
            messageSizeRestrictionsEditor = new MessageSizeRestrictionsEditor();
            messageSizeRestrictionsEditor.ID = "MsgSizeRestrEditor";
            ContentPanel.Controls.Add(messageSizeRestrictionsEditor);
            messageSizeRestrictionsEditor.ValidationGroup = ExchangeValidationGroup;
        }
    }
}
