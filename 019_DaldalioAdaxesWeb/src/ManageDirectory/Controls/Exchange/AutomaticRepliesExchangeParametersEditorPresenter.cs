using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Edits a mailbox's automatic reply settings; any other kind of recipient parameters is
    /// ignored.
    /// </summary>
    public class AutomaticRepliesExchangeParametersEditorPresenter : ExchangeParametersEditorPresenter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutomaticRepliesExchangeParametersEditorPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public AutomaticRepliesExchangeParametersEditorPresenter(_IAutomaticRepliesExchangeParametersEditor view)
            : base(view)
        {
        }
        /// <summary>
        /// Loads the information from the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
        {
            IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                // Non-mailbox recipients have no auto-reply configuration, so nothing is loaded.
                return;
            }

            IAdmExchangeMailboxAutoReplyConfiguration oofParameters = mailboxParameters.AutoReplyConfiguration;

            View.AutoRepliesEditor.LoadData(oofParameters);
        }
        /// <summary>
        /// Saves the information to the specified parameters.
        /// </summary>
        /// <param name="parameters">The mailbox parameters.</param>
        protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
        {
            IAdmExchangeMailboxParameters mailboxParameters = parameters as IAdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            IAdmExchangeMailboxAutoReplyConfiguration oofParameters = mailboxParameters.AutoReplyConfiguration;

            // A disabled editor means the user may not modify these settings, so the stored
            // configuration is left untouched.
            if (!View.AutoRepliesEditor.Enabled)
            {
                return;
            }

            View.AutoRepliesEditor.SaveData(oofParameters);

            // The configuration is assigned back so the changes reach the parameters object and
            // are saved.
            mailboxParameters.AutoReplyConfiguration = oofParameters;
        }
        /// <summary>
        /// Configures the visibility (of the view contorols) according to configuration element.
        /// </summary>
        /// <param name="configurationElement">The configuration element.</param>
        /// <param name="mailParamsInfo">The mail params info.</param>
        /// <exception cref="ArgumentNullException">
        /// Occurs when <paramref name="configurationElement"/> parameter is null
        /// </exception>
        protected override void ConfigureVisibility(
            ExchangePropertiesElement configurationElement, 
            MailParametersInfo mailParamsInfo)
        {
            if (configurationElement == null)
            {
                // Can only be null when called directly; InitializeControls always passes a
                // default element.
                throw new ArgumentNullException("configurationElement");
            }
            
            base.ConfigureVisibility(configurationElement, mailParamsInfo);

            ExchangePropertyAutomaticRepliesElement element = configurationElement.AutomaticRepliesSettings;

            // These panel flags are set before access rights are applied, which may still disable
            // the whole editor.
            View.AutoRepliesEditor.TimePeriodPanelVisible = element.TimePeriodEnabled;

            View.AutoRepliesEditor.InsideOrganizationMessagePanelVisible = 
                element.InsideMyOrganisationEnabled;

            View.AutoRepliesEditor.OutsideOrganizationMessagePanelVisible =
                element.OutsideMyOrganisationEnabled;
        }
        /// <summary>
        /// Applies the access control restrictions.
        /// </summary>
        /// <param name="allowedOperations">The exchange operations allowed.</param>
        /// <exception cref="ArgumentNullException">
        /// Occurs when <paramref name="allowedOperations"/> parameter is null
        /// </exception>
        protected override void ApplyAccessControlRestrictions(
            HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
            if (allowedOperations == null)
            {
                throw new ArgumentNullException("allowedOperations");
            }

            base.ApplyAccessControlRestrictions(allowedOperations);

            // The whole editor is enabled only when the user may modify out-of-office parameters;
            // this also controls whether anything is saved.
            View.AutoRepliesEditor.Enabled = allowedOperations.Contains(
                ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_AUTOREPLY_CONFIG);
        }
        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <value>The view.</value>
        protected new _IAutomaticRepliesExchangeParametersEditor View
        {
            get { return (_IAutomaticRepliesExchangeParametersEditor)base.View; }
        }

        /// <summary>
        /// Represents add/edit Exchange mailbox AutoReply properties specific view.
        /// </summary>
        public interface _IAutomaticRepliesExchangeParametersEditor : IExchangeParametersEditor
        {
            /// <summary>
            /// Gets the automatic replies editing component.
            /// </summary>
            /// <value>
            ///  The automatic replies container control.
            /// </value>
            IAutomaticRepliesEditor AutoRepliesEditor { get; }
        }
    }
}
