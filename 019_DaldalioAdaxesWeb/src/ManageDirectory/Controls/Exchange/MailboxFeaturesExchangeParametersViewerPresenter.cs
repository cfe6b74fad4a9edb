namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Daldalio.Adaxes.Interop.Adsi.Exchange;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.Configuration.Exchange;

    /// <summary>
    /// Presenter for <see cref="_IMailboxFeaturesExchangeParametersViewer"/> view.
    /// </summary>
    public class MailboxFeaturesExchangeParametersViewerPresenter
        : ExchangeParametersViewerPresenter<MailboxFeaturesExchangeParametersViewerPresenter._IMailboxFeaturesExchangeParametersViewer>
    {
        #region Subinterfaces

        /// <summary>
        /// View interface of PolicyViewer editor.
        /// </summary>
        public interface _IPolicyViewer : IPanel
        {
            /// <summary>
            /// Configures the visibility.
            /// </summary>
            /// <param name="exchangeVersion">The exchange version.</param>
            /// <param name="configElement">The config element.</param>
            void ConfigVisibility(ADM_EXCHANGE_VERSION exchangeVersion,
                                  ExchangePropertyPoliciesSettingsElement configElement);

            /// <summary>
            /// Displays the parameters.
            /// </summary>
            /// <param name="parameters">The parameters.</param>
            void DisplayParameters(IAdmExchangeMailboxParameters parameters);
        }

        /// <summary>
        /// View interface of mailbox features editor.
        /// </summary>
        public interface _IMailboxFeaturesViewer 
            : IPanel
        {
            /// <summary>
            /// Configures the visibility.
            /// </summary>
            /// <param name="exchangeVersion">The exchange version.</param>
            /// <param name="configElement">The config element.</param>
            /// <param name="serviceVersion">The service version.</param>
            void ConfigVisibility(
                ADM_EXCHANGE_VERSION exchangeVersion,
                ExchangePropertyFeaturesSettingsElement configElement,
                Version serviceVersion);

            /// <summary>
            /// Displays the parameters.
            /// </summary>
            /// <param name="featuresCollection">The features collection.</param>
            void DisplayParameters(IAdmExchangeMailboxFeatureCollection featuresCollection);
        }

        /// <summary>
        /// View interface of MailFlow delivery options editor.
        /// </summary>
        public interface _IDeliveryOptionsViewer : IPanel
        {
            /// <summary>
            /// Displays the parameters.
            /// </summary>
            /// <param name="deliveryOptions">The delivery options.</param>
            void DisplayParameters(IAdmExchangeDeliveryOptions deliveryOptions);

            /// <summary>
            /// Gets or sets a value indicating whether [forward to visible].
            /// </summary>
            /// <value><c>true</c> if [forward to visible]; otherwise, <c>false</c>.</value>
            bool ForwardToVisible { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [recipient limits visible].
            /// </summary>
            /// <value>
            /// 	<c>true</c> if [recipient limits visible]; otherwise, <c>false</c>.
            /// </value>
            bool RecipientLimitsVisible { get; set; }
        }

        /// <summary>
        /// View service interface.
        /// </summary>
        public interface _IMailboxFeaturesExchangeParametersViewer
            : IExchangeParametersViewer
        {
            /// <summary>
            /// Gets the policies panel.
            /// </summary>
            /// <value>The policy panel.</value>
            IPanel PolicyPanel { get; }

            /// <summary>
            /// Gets the policy viewer.
            /// </summary>
            /// <value>The policy viewer.</value>
            _IPolicyViewer PolicyViewer { get; }

            /// <summary>
            /// Gets the features panel.
            /// </summary>
            /// <value>The features panel.</value>
            IPanel FeaturesPanel { get; }

            /// <summary>
            /// Gets the features viewer.
            /// </summary>
            /// <value>The features viewer.</value>
            _IMailboxFeaturesViewer MailboxFeaturesViewer { get; }

            /// <summary>
            /// Gets the mail flow panel.
            /// </summary>
            /// <value>The mail flow panel.</value>
            IPanel MailFlowPanel { get; }

            /// <summary>
            /// Gets the delivery options container.
            /// </summary>
            /// <value>The delivery container.</value>
            IPanel DeliveryOptionsContainer { get; }

            /// <summary>
            /// Gets the delivery options viewer.
            /// </summary>
            /// <value>The delivery options viewer.</value>
            _IDeliveryOptionsViewer DeliveryOptionsViewer { get; }

            /// <summary>
            /// Gets the main message size restrictions container.
            /// </summary>
            /// <value>The msg size container.</value>
            IPanel MessageSizeRestrictionsContainer { get; }

            /// <summary>
            /// Gets the message size restrictions viewer.
            /// </summary>
            /// <value>The msg size viewer.</value>
            IMessageSizeRestrictionsViewer MessageSizeRestrictionsViewer { get; }

            /// <summary>
            /// Gets the mail delivery restrictions container.
            /// </summary>
            /// <value>The mail del container.</value>
            IPanel MessageDeliveryRestrictionsContainer { get; }

            /// <summary>
            /// Gets the message delivery restrictions viewer.
            /// </summary>
            /// <value>The mail del viewer.</value>
            IDeliveryRestrictionsViewer MessageDeliveryRestrictionsViewer { get; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MailboxFeaturesExchangeParametersViewerPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public MailboxFeaturesExchangeParametersViewerPresenter(_IMailboxFeaturesExchangeParametersViewer view)
            : base(view)
        {
        }

        /// <summary>
        /// Loads the parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "It's almost all simple ifs")]
        public void LoadParameters(IAdmExchangeMailParameters parameters)
        {
            // A null argument is an error here. Non-mailbox parameters return quietly and leave
            // the view as it was.
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            var mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            ADM_EXCHANGE_VERSION exchangeVersion = parameters.ExchangeVersion;
            // Visibility has to be set before the mail-flow sections are filled, because each
            // section below is displayed only when its container has been made visible.
            ConfigVisibility(exchangeVersion);

            //Policies
            View.PolicyViewer.DisplayParameters(mailboxParameters);

            //Mailbox features
            IAdmExchangeMailboxFeatureCollection mailboxFeatureCollection = mailboxParameters.MailboxFeatures;
            // Policies and features are always passed to their viewers. Those viewers apply their
            // own visibility from ConfigVisibility.
            View.MailboxFeaturesViewer.DisplayParameters(mailboxFeatureCollection);

            //Mail flow
            IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;

            // Hidden mail-flow sections are skipped, so their sub-objects are never read. This
            // also avoids showing values for parts the configuration turns off.
            if (View.DeliveryOptionsContainer.Visible)
            {
                //delivery options
                IAdmExchangeDeliveryOptions deliveryOptions = mailFlowSettings.DeliveryOptions;
                View.DeliveryOptionsViewer.DisplayParameters(deliveryOptions);
            }

            // This container is only made visible when a size field is enabled and the version is
            // not 2000, so the 2000 version never reads size restrictions here.
            if (View.MessageSizeRestrictionsContainer.Visible)
            {
                //message size restrictions
                IAdmExchangeMessageSizeRestrictions messageSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
                View.MessageSizeRestrictionsViewer.DisplayParameters(messageSizeRestrictions);
            }

            if (View.MessageDeliveryRestrictionsContainer.Visible)
            {
                //delivery restricitons
                IAdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions = mailFlowSettings.MessageDeliveryRestrictions;
                View.MessageDeliveryRestrictionsViewer.DisplayParameters(messageDeliveryRestrictions);
            }
        }

        /// <summary>
        /// Panels here are only ever switched on, never off. Any panel whose condition fails keeps
        /// whatever visibility the view already had.
        /// </summary>
        private void ConfigVisibility(ADM_EXCHANGE_VERSION exchangeVersion)
        {
            ExchangePropertyPoliciesSettingsElement policyConfigurationElement
                = View.ConfigurationElement.MailboxFeaturesSettings.Policies;
            View.PolicyViewer.ConfigVisibility(exchangeVersion, policyConfigurationElement);
            // Each outer panel follows its inner viewer, so a panel whose viewer hid all its
            // fields is not shown empty.
            View.PolicyPanel.Visible = View.PolicyViewer.Visible;

            ExchangePropertyFeaturesSettingsElement mailboxFeaturesConfigurationElement
                = View.ConfigurationElement.MailboxFeaturesSettings.Features;
            View.MailboxFeaturesViewer.ConfigVisibility(
                exchangeVersion, mailboxFeaturesConfigurationElement, new Version(NearestService.Version));
            View.FeaturesPanel.Visible = View.MailboxFeaturesViewer.Visible;

            ExchangePropertyMailFlowSettingsElement mailFlowConfigurationElement =
                View.ConfigurationElement.MailboxFeaturesSettings.MailFlowSettings;

            //mail flow settings are visible if at least one parameter in group is enabled
            ExchangePropertyDeliveryOptionsElement deliveryOptionsElement = mailFlowConfigurationElement.DeliveryOptions;
            ExchangePropertyMessageSizeRestrictionsElement messageSizeRestrictionsElement
                = mailFlowConfigurationElement.MessageSizeRestrictions;
            ExchangePropertyDeliveryManagementElement messageDeliveryRestrictionsElement
                = mailFlowConfigurationElement.MessageDeliveryRestrictions;
            // Size restrictions need at least one size field enabled and a version other than
            // 2000. For example, enabling only the receiving size on the 2000 version still hides
            // the section.
            bool messageSizeRestrictionsVisible = (messageSizeRestrictionsElement.MaxReceivingMessageSizeEnabled
                                                      || messageSizeRestrictionsElement.MaxSendingMessageSizeEnabled)
                                                  && (exchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000);
            // The mail flow panel turns on if any field in the group is enabled. This check
            // ignores the version rule, so on the 2000 version a size-only configuration shows the
            // panel while its size container stays hidden.
            if (deliveryOptionsElement.ForwardingAddressEnabled
                    || deliveryOptionsElement.RecipientsLimitsEnabled
                    || messageSizeRestrictionsElement.MaxReceivingMessageSizeEnabled
                    || messageSizeRestrictionsElement.MaxSendingMessageSizeEnabled
                    || messageDeliveryRestrictionsElement.AcceptMessagesFromEnabled
                    || messageDeliveryRestrictionsElement.RejectMessagesFromEnabled)
            {
                View.MailFlowPanel.Visible = true;
            }

            if (deliveryOptionsElement.ForwardingAddressEnabled
                || deliveryOptionsElement.RecipientsLimitsEnabled)
            {
                View.DeliveryOptionsContainer.Visible = true;
                // Inside the shown container each field follows its own flag, so enabling only
                // recipient limits shows the container with the forwarding field hidden.
                View.DeliveryOptionsViewer.ForwardToVisible = deliveryOptionsElement.ForwardingAddressEnabled;
                View.DeliveryOptionsViewer.RecipientLimitsVisible = deliveryOptionsElement.RecipientsLimitsEnabled;
            }

            if (messageSizeRestrictionsVisible)
            {
                View.MessageSizeRestrictionsContainer.Visible = true;
                View.MessageSizeRestrictionsViewer.ReceivingMsgSizeVisible = messageSizeRestrictionsElement.MaxReceivingMessageSizeEnabled;
                View.MessageSizeRestrictionsViewer.SendingMsgSizeVisible = messageSizeRestrictionsElement.MaxSendingMessageSizeEnabled;
            }

            if (messageDeliveryRestrictionsElement.AcceptMessagesFromEnabled
                || messageDeliveryRestrictionsElement.RejectMessagesFromEnabled)
            {
                View.MessageDeliveryRestrictionsContainer.Visible = true;
                // The delivery restrictions viewer takes the whole element and decides for itself
                // between its accept and reject fields.
                View.MessageDeliveryRestrictionsViewer.ConfigVisibility(messageDeliveryRestrictionsElement);
            }
        }
    }
}
