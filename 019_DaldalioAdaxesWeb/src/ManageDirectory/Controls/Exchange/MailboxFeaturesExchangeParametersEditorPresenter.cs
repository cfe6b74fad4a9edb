/*
 * Connects a mailbox view made of a policies editor, a mailbox features editor and three mail-flow
 * editors (delivery options, message size restrictions, delivery restrictions) to an Exchange mail
 * parameters object. Each base-class hook is overridden to call the base first, where it does so,
 * and then pass the same call to the policies editor, the mailbox features editor and the
 * mail-flow editors, in that order. Loading and saving act only when the parameters are mailbox
 * parameters. Exchange 2000 recipients have the message size editor hidden by both the visibility
 * hook and the version hook.
 */
namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.Configuration.Exchange;

    /// <summary>
    /// Presenter for <see cref="_IMailboxFeaturesExchangeParametersEditor"/> view.
    /// </summary>
    public class MailboxFeaturesExchangeParametersEditorPresenter
        : ExchangeParametersEditorPresenter
    {
        /// <summary>
        /// View interface that must be implemented by a list object editing <see cref="IAdmExchangeMailboxParameters"/> interface members.
        /// </summary>
        public interface _IPolicyEditor
        {
            /// <summary>
            /// Sets the path of the target recipient.
            /// </summary>
            AdsPath RecipientPath { set; }

            /// <summary>
            /// Configures visibility of panel content.
            /// </summary>
            /// <param name="exchangeVersion"></param>
            /// <param name="policyConfigElement"></param>
            void ConfigVisibility(ADM_EXCHANGE_VERSION exchangeVersion, ExchangePropertyPoliciesSettingsElement policyConfigElement);

            /// <summary>
            /// Configures edit permission of panel content.
            /// </summary>
            /// <param name="allowToEditParameters"></param>
            void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters);

            /// <summary>
            /// Displays policy parameters.
            /// </summary>
            /// <param name="parameters"></param>
            void DisplayParameters(IAdmExchangeMailboxParameters parameters);

            /// <summary>
            /// Sets policy parameters.
            /// </summary>
            /// <param name="parameters"></param>
            void SetParameters(IAdmExchangeMailboxParameters parameters);
        }

        /// <summary>
        /// View service interface.
        /// </summary>
        public interface _IMailboxFeaturesExchangeParametersEditor
            : IExchangeParametersEditor, IControl
        {
            /// <summary>
            /// Gets policies panel.
            /// </summary>
            /// <value>The policies panel.</value>
            IPanel PoliciesPanel { get; }

            /// <summary>
            /// Gets policies editor.
            /// </summary>
            /// <value>The policies editor.</value>
            _IPolicyEditor PoliciesEditor { get; }

            /// <summary>
            /// Gets mailbox features panel.
            /// </summary>
            /// <value>The mailbox panel.</value>
            IPanel MailboxFeaturesPanel { get; }

            /// <summary>
            /// Gets mailbox editor.
            /// </summary>
            /// <value>The mailbox editor.</value>
            IMailboxFeaturesEditor MailboxFeaturesEditor { get; }

            /// <summary>
            /// Gets delivery options editor.
            /// </summary>
            /// <value>The delivery options editor.</value>
            IDeliveryOptionsEditor DeliveryOptionsEditor { get; }

            /// <summary>
            /// Gets message size restrictions editor.
            /// </summary>
            /// <value>The msg size editor.</value>
            IMessageSizeRestrictionsEditor MessageSizeRestrictionsEditor { get; }

            /// <summary>
            /// Gets message delivery restrictions editor.
            /// </summary>
            /// <value>The delivery editor.</value>
            IDeliveryRestrictionsEditor DeliveryRestrictionsEditor { get; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MailboxFeaturesExchangeParametersEditorPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public MailboxFeaturesExchangeParametersEditorPresenter(_IMailboxFeaturesExchangeParametersEditor view)
            : base(view)
        {
        }

        /// <summary>
        /// Saves values from editors into parameters object.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
        {
            // The `as` cast yields null both for non-mailbox parameters and for a null argument,
            // so either case returns here without writing anything.
            var mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            //Policies
            View.PoliciesEditor.SetParameters(mailboxParameters);

            //Mailbox features
            IAdmExchangeMailboxFeatureCollection mailboxFeatureCollection = mailboxParameters.MailboxFeatures;
            // The mailbox features editor receives only the feature collection, not the whole
            // parameters object. The policies editor above receives the full mailbox parameters.
            View.MailboxFeaturesEditor.SetParameters(mailboxFeatureCollection);

            //Mail flow
            IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;
            // Mail flow settings are read through the base interface rather than the cast
            // reference. Both refer to the same object, so this step does not depend on the
            // mailbox cast.
            SetMailFlowParameters(mailFlowSettings);
        }

        /// <summary>
        /// Configures the visibility.
        /// </summary>
        /// <param name="configurationElement">The configuration element.</param>
        /// <param name="mailParamsInfo">The mail params info.</param>
        protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement
                                                                                , ExchangeParametersEditorPresenter.MailParametersInfo mailParamsInfo)
        {
            if (configurationElement == null)
            {
                throw new ArgumentNullException("configurationElement");
            }
            if (mailParamsInfo == null)
            {
                throw new ArgumentNullException("mailParamsInfo");
            }

            // The base call runs before the mailbox-specific sections are configured. Settings it
            // applies to shared view parts are therefore in place before the sub-editors are
            // adjusted.
            base.ConfigureVisibility(configurationElement, mailParamsInfo);

            ExchangePropertyPoliciesSettingsElement policyConfigurationElement = configurationElement.MailboxFeaturesSettings.Policies;
            // The policies and features editors decide their own field visibility from the
            // recipient's Exchange version combined with their configuration section.
            View.PoliciesEditor.ConfigVisibility(mailParamsInfo.RecipientVersion, policyConfigurationElement);

            ExchangePropertyFeaturesSettingsElement mailboxFeaturesConfigurationElement = configurationElement.MailboxFeaturesSettings.Features;
            View.MailboxFeaturesEditor.ConfigVisibility(mailParamsInfo.RecipientVersion, mailboxFeaturesConfigurationElement);

            ExchangePropertyMailFlowSettingsElement mailFlowConfigurationElement = configurationElement.MailboxFeaturesSettings.MailFlowSettings;
            // The version and the config section are passed in the opposite order to the two calls
            // above; the private helper's signature requires it.
            ConfigMailFlowVisibility(mailFlowConfigurationElement, mailParamsInfo.RecipientVersion);
        }

        /// <summary>
        /// Applies the access control restrictions.
        /// </summary>
        /// <param name="allowedOperations">The allowed operations.</param>
        protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
            if (allowedOperations == null)
            {
                throw new ArgumentNullException("allowedOperations");
            }

            // The same set of allowed operations is passed unchanged to the base and then to every
            // sub-editor. Each editor decides which operations matter to it.
            base.ApplyAccessControlRestrictions(allowedOperations);

            View.PoliciesEditor.ConfigEditPermission(allowedOperations);
            View.MailboxFeaturesEditor.ConfigEditPermission(allowedOperations);

            // Unlike the policies and features editors, the three mail-flow editors are handled
            // through a helper. Delivery options there get three individual flags instead of the
            // whole set.
            ConfigMailFlowEditPermission(allowedOperations);
        }

        /// <summary>
        /// Loads parameters into an editor.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Non-mailbox parameters leave every editor untouched, so any values loaded earlier
            // stay on screen.
            var mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            //Policies
            View.PoliciesEditor.DisplayParameters(mailboxParameters);

            //Mailbox features
            IAdmExchangeMailboxFeatureCollection mailboxFeatureCollection = mailboxParameters.MailboxFeatures;
            View.MailboxFeaturesEditor.DisplayParameters(mailboxFeatureCollection);

            //Mail flow
            IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;
            // Mail flow values are displayed to all three mail-flow editors whatever their current
            // visibility.
            FillMailFlowParameters(mailFlowSettings);
        }

        protected new _IMailboxFeaturesExchangeParametersEditor View
        {
            // The constructor accepts only this view interface and hands it to the base, and this
            // cast relies on the base returning that same object.
            get { return (_IMailboxFeaturesExchangeParametersEditor)base.View; }
        }

        /// <summary>
        /// Delivery option visibility comes straight from two config switches. The other two
        /// editors are given their config sections and make their own decisions.
        /// </summary>
        private void ConfigMailFlowVisibility(ExchangePropertyMailFlowSettingsElement mailFlowSettingsElement, ADM_EXCHANGE_VERSION exchangeVersion)
        {
            View.DeliveryOptionsEditor.ForwardToVisible = mailFlowSettingsElement.DeliveryOptions.ForwardingAddressEnabled;
            View.DeliveryOptionsEditor.RecipientLimitPanelVisible = mailFlowSettingsElement.DeliveryOptions.RecipientsLimitsEnabled;

            ExchangePropertyMessageSizeRestrictionsElement messageSizeRestrictionsElement = mailFlowSettingsElement.MessageSizeRestrictions;
            // For Exchange 2000 the message size editor is hidden outright, and its config section
            // is not consulted.
            if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000)
            {
                View.MessageSizeRestrictionsEditor.Visible = false;
            }
            else
            {
                View.MessageSizeRestrictionsEditor.ConfigVisibility(messageSizeRestrictionsElement);
            }

            // The delivery restrictions editor is set visible before it is configured. An earlier
            // hide is undone, and its own ConfigVisibility then decides which parts show.
            View.DeliveryRestrictionsEditor.Visible = true;
            ExchangePropertyDeliveryManagementElement messageDeliveryRestrictions = mailFlowSettingsElement.MessageDeliveryRestrictions;
            View.DeliveryRestrictionsEditor.ConfigVisibility(messageDeliveryRestrictions);
        }

        /// <summary>
        /// Each delivery option flag depends on exactly one operation. For example, a set holding
        /// only SET_RECIPIENT_LIMITS leaves forwarding address and deliver-and-forward disabled,
        /// and enables only the recipient limit.
        /// </summary>
        private void ConfigMailFlowEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters)
        {
            //Delivery options
            View.DeliveryOptionsEditor.ForwardingAddressModificationEnabled =
                allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_FORWARDING_ADDRESS);
            View.DeliveryOptionsEditor.ForwardToAddressAndMailboxModificationEnabled =
                allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_DELIVER_TO_MAILBOX_AND_FORWARD);
            View.DeliveryOptionsEditor.RecipientLimitModificationEnabled =
                allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_RECIPIENT_LIMITS);

            //Message size restrictions
            View.MessageSizeRestrictionsEditor.ConfigEditPermission(allowToEditParameters);

            //Delivery restrictions
            View.DeliveryRestrictionsEditor.ConfigEditPermission(allowToEditParameters);
        }

        /// <summary>
        /// Appliess the exchange version restrictions.
        /// </summary>
        /// <param name="exchangeVersion">The exchange version.</param>
        protected override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
        {
            // The base restrictions are applied for every version. Only Exchange 2000 receives the
            // extra mail-flow handling below, and the policies and features editors are not
            // touched here.
            base.ApplyExchangeVersionRestrictions(exchangeVersion);

            // Delivery options and delivery restrictions apply their own Exchange 2000 rules,
            // while the message size editor is simply hidden. This matches what
            // ConfigMailFlowVisibility does for the same version.
            if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000)
            {
                //delivery options
                View.DeliveryOptionsEditor.ApplyExchangeVersionRestrictions(exchangeVersion);
                //message size restrictions
                View.MessageSizeRestrictionsEditor.Visible = false;
                //delivery restricitons
                View.DeliveryRestrictionsEditor.ApplyExchangeVersionRestrictions(exchangeVersion);
            }
        }

        /// <summary>
        /// Reads the three mail-flow sub-objects and shows each one in its editor.
        /// SetMailFlowParameters walks the same three in the same order to write them back.
        /// </summary>
        private void FillMailFlowParameters(IAdmExchangeMailFlowSettings mailFlowSettings)
        {
            IAdmExchangeDeliveryOptions deliveryOptions = mailFlowSettings.DeliveryOptions;
            View.DeliveryOptionsEditor.DisplayParameters(deliveryOptions);

            IAdmExchangeMessageSizeRestrictions messageSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
            View.MessageSizeRestrictionsEditor.DisplayParameters(messageSizeRestrictions);

            IAdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions = mailFlowSettings.MessageDeliveryRestrictions;
            View.DeliveryRestrictionsEditor.DisplayParameters(messageDeliveryRestrictions);
        }

        /// <summary>
        /// Writes each mail-flow editor's values into the matching sub-object of the given
        /// settings. The message size editor is called even when it is hidden for Exchange 2000.
        /// </summary>
        private void SetMailFlowParameters(IAdmExchangeMailFlowSettings mailFlowSettings)
        {
            IAdmExchangeDeliveryOptions deliveryOptions = mailFlowSettings.DeliveryOptions;
            View.DeliveryOptionsEditor.SetParameters(deliveryOptions);

            IAdmExchangeMessageSizeRestrictions messageSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
            View.MessageSizeRestrictionsEditor.SetParameters(messageSizeRestrictions);

            IAdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions = mailFlowSettings.MessageDeliveryRestrictions;
            // Delivery restrictions are written last. Any values that editor derives from the
            // other sub-objects would already have been set by the two calls above.
            View.DeliveryRestrictionsEditor.SetParameters(messageDeliveryRestrictions);
        }
    }
}
