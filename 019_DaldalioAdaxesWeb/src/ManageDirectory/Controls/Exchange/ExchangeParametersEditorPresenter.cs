using System;
using System.Collections.Generic;
using System.Web.UI;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
    /// <summary>
    /// Base presenter class for editing Exchange mail parameters implements all common logic.
    /// </summary>
    public abstract class ExchangeParametersEditorPresenter :
        AuthenticatedUserPresenter<IExchangeParametersEditor>
    {
        /// <summary>
        /// Null until parameters are loaded or restored from control state; post-back
        /// initialization is skipped while it is null.
        /// </summary>
        private MailParametersInfo mailParametersInfo;
        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeParametersEditorPresenter"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        protected ExchangeParametersEditorPresenter(IExchangeParametersEditor view)
            : base(view)
        {
            // Hooked here so every post-back reapplies visibility, access and version rules to
            // freshly created controls.
            View.Load += new EventHandler(View_Load);

        }
        /// <summary>
        /// Gets a value indicating whether required header uses ControlState.
        /// </summary>
        /// <value>
        /// true if required control state; otherwise, false.
        /// </value>
        protected override bool RequiredControlState
        {
            // Control state is used so the loaded parameter type and version survive post-backs
            // even when view state is disabled.
            get { return true; }
        }
        /// <summary>
        /// Loads the control state.
        /// </summary>
        /// <param name="state">The control state.</param>
        protected override void LoadControlState(object state)
        {
            if (state != null)
            {                
                // A Pair means the base class saved its own state as well; a bare value is this
                // class's state alone, matching what SaveControlState produces.
                if (state is Pair pair)
                {
                    base.LoadControlState(pair.First);
                    mailParametersInfo = MailParametersInfo.CreateFromControlState(pair.Second);
                }
                else
                {
                    // No base state was saved, so the whole object is this class's own int array.
                    mailParametersInfo = MailParametersInfo.CreateFromControlState(state);
                }
            }
        }
        /// <summary>
        /// Saves the control state.
        /// </summary>
        /// <returns>
        /// The server control's current control state.
        /// </returns>
        protected override object SaveControlState()
        {
            object baseState = base.SaveControlState();
            // Null when nothing has been loaded, which restores as a null info on the next
            // request.
            object thisState = mailParametersInfo == null ? null : mailParametersInfo.SaveToControlState();

            // The Pair is omitted when the base has no state, so LoadControlState has to accept
            // both shapes.
            if (baseState == null)
            {
                return thisState;
            }

            return new Pair(baseState, thisState);
        }
        /// <summary>
        /// Loads the information from the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="ArgumentNullException">Occurs when parameters parameter is null</exception>
        public void LoadFromParameters(IAdmExchangeMailParameters parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            ADM_EXCHANGE_MAILPARAMSTYPE_ENUM type = parameters.ParametersType;
            ADM_EXCHANGE_VERSION recipientVersion = parameters.ExchangeVersion;

            // Must be set before InitializeControls, which throws InvalidOperationException when
            // this is null.
            mailParametersInfo = new MailParametersInfo(type, recipientVersion);
            // Controls are configured before the values are loaded, so the Core methods already
            // see the final Enabled and Visible states.
            InitializeControls();
            try
            {
                // When this fails, the message is kept on the view and saving is then skipped for
                // this editor.
                LoadFromParametersCore(parameters);
            }
            catch (DirectoryComException ex)
            {
                // Probably we try to call a method that not available on the current version
                ((_IExchangeParametersEditor)View).LoadParametersError = ex.Message;
                return;
            }
        }
        /// <summary>
        /// Saves the information to the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void SaveToParameters(IAdmExchangeMailParameters parameters)
        {
            // Saving is skipped after a load error, so controls that were never filled cannot
            // overwrite the stored values.
            if (String.IsNullOrEmpty(((_IExchangeParametersEditor)View).LoadParametersError))
            {
                SaveToParametersCore(parameters);
            }
        }
        /// <summary>
        /// Loads the information from the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected abstract void LoadFromParametersCore(IAdmExchangeMailParameters parameters);
        /// <summary>
        /// Saves the information to the specified parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        protected abstract void SaveToParametersCore(IAdmExchangeMailParameters parameters);
        /// <summary>
        /// Configures the visibility (of the view contorols) according to configuration element.
        /// </summary>
        /// <param name="configurationElement">The configuration element.</param>
        /// <param name="mailParamsInfo">The mail params info.</param>
        protected virtual void ConfigureVisibility(
            Configuration.Exchange.ExchangePropertiesElement configurationElement,
            MailParametersInfo mailParamsInfo)
        {
        }
        /// <summary>
        /// Applies the access control restrictions.
        /// </summary>
        /// <param name="allowedOperations">The exchange operations allowed.</param>
        protected virtual void ApplyAccessControlRestrictions(
            HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
        {
        }
        /// <summary>
        /// Applies the exchange version restrictions. You may need to override this method
        /// if the loading/saving exchange properties is supported only on specified exchange versions.
        /// </summary>
        /// <param name="exchangeVersion">The exchange version.</param>
        protected virtual void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
        {
            // The base implementation only hands the version on to the view; overrides that add
            // rules should still call it.
            View.ApplyExchangeVersionRestrictions(exchangeVersion);
        }
        /// <summary>
        /// Initializes the controls.
        /// </summary>
        private void InitializeControls()
        {
            if (mailParametersInfo == null)
            {
                throw new InvalidOperationException();
            }

            // A missing configuration element falls back to default settings instead of failing
            // the visibility overrides.
            ExchangePropertiesElement configurationElement =
                View.ConfigurationElement ?? new ExchangePropertiesElement();

            // Order matters: visibility first, then access rights, then version restrictions, so
            // each later step can disable or hide what an earlier step showed.
            ConfigureVisibility(configurationElement, mailParametersInfo);

            // Access restrictions apply only when a recipient is known; otherwise the controls
            // keep the state visibility gave them.
            if (View.Recipient != null)
            {
                ApplyAccessControlRestrictions(
                    View.Recipient.DirectoryObject.AllowedOperationsInfo.ExchangeOperationsInfo.AllowedOperations);
            }

            ApplyExchangeVersionRestrictions(mailParametersInfo.RecipientVersion);
        }
        /// <summary>
        /// Handles the Load event of the View control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void View_Load(object sender, EventArgs eventArgs)
        {
            // On the first load the controls are set up by LoadFromParameters; on post-backs they
            // are rebuilt here from the restored info.
            if (View.Page.IsPostBack)
            {
                if (mailParametersInfo != null)
                {
                    InitializeControls();
                }
            }
        }
        /// <summary>
        /// Holds the info about loaded parameters.
        /// </summary>
        protected class MailParametersInfo
        {
            private ADM_EXCHANGE_MAILPARAMSTYPE_ENUM mailParameterType;
            private ADM_EXCHANGE_VERSION recipientVersion;

            /// <summary>
            /// Initializes a new instance of the <see cref="MailParametersInfo"/> class.
            /// </summary>
            /// <param name="mailParameterType">Type of the mail parameter.</param>
            /// <param name="recipientVersion">The recipient version.</param>
            public MailParametersInfo(
                ADM_EXCHANGE_MAILPARAMSTYPE_ENUM mailParameterType,
                ADM_EXCHANGE_VERSION recipientVersion)
            {
                this.mailParameterType = mailParameterType;
                this.recipientVersion = recipientVersion;
            }
            /// <summary>
            /// Gets the type of the mail parameter.
            /// </summary>
            /// <value>
            /// The type of the mail parameter.
            /// </value>
            public ADM_EXCHANGE_MAILPARAMSTYPE_ENUM MailParameterType
            {
                get { return mailParameterType; }
            }
            /// <summary>
            /// Gets the recipient version.
            /// </summary>
            /// <value>
            /// The recipient version.
            /// </value>
            public ADM_EXCHANGE_VERSION RecipientVersion
            {
                get { return recipientVersion; }
            }

            /// <summary>
            /// Creates instance of <see cref="MailParametersInfo"/> class
            /// from a view control state.
            /// </summary>
            /// <param name="controlState">State of the control.</param>
            /// <returns></returns>
            public static MailParametersInfo CreateFromControlState(object controlState)
            {
                if (controlState == null)
                {
                    return null;
                }

                // The layout is [type, version], as written by SaveToControlState; any other shape
                // throws when cast or indexed.
                int[] intState = (int[])controlState;

                ADM_EXCHANGE_MAILPARAMSTYPE_ENUM mailParameterType =
                    (ADM_EXCHANGE_MAILPARAMSTYPE_ENUM)intState[0];

                ADM_EXCHANGE_VERSION recipientVersion = (ADM_EXCHANGE_VERSION)intState[1];

                return new MailParametersInfo(mailParameterType, recipientVersion);
            }

            /// <summary>
            /// Saves the instance to control state.
            /// </summary>
            /// <returns>The control state object</returns>
            public object SaveToControlState()
            {
                // Plain ints keep the serialized control state small; CreateFromControlState reads
                // the same order back.
                return new int[] { (int)mailParameterType, (int)recipientVersion };
            }
        }
        /// <summary>
        /// Represents add/edit Exchange mailbox properties specific view.
        /// </summary>
        public interface _IExchangeParametersEditor
        {
            /// <summary>
            /// Gets or sets the load parameters error.
            /// </summary>
            /// <value>
            /// The load parameters error.
            /// </value>
            string LoadParametersError { get; set; }
        }
    }
}
