/*
 * Retrieves mailbox or mail settings for a target object through the shared API loop and returns
 * them in MailParameters. An API is expected to set MailParameters, whose setter rejects null and
 * any parameter type that differs from the operation's own. After the run, Execute copies the
 * collected warnings into the result and enables child container changes. ToString picks mailbox
 * or mail wording from the same parameter type.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets settings for mailbox or mail settings for mailbox-enabled or mail-enabled object.
    /// </summary>
    internal class GetMailParametersOperation : MailParametersOperationBase
    {
        private AdmExchangeMailParameters mailParameters;
        private readonly GetExchangeParameterMode mode;

        /// <param name="mode">Operation mode.</param>
        /// <param name="targetObject">Object for which mailbox or mail settings should be retrieved.</param>
        public GetMailParametersOperation(GetExchangeParameterMode mode, IAdmObject targetObject)
            : base(targetObject)
        {
            this.mode = mode;
        }

        /// <summary>
        /// Contains operation result.
        /// </summary>
        public AdmExchangeMailParameters MailParameters
        {
            get { return mailParameters; }
            set
            {
                const int E_ADS_BAD_PARAMETER = unchecked((int)0x80005008);

                if (value == null)
                    throw new ArgumentNullException("value");

                // The result must match the parameter type this operation was created for, so an
                // API cannot return mail settings where mailbox settings are expected.
                if (value.ParametersType != MailParametersType)
                    throw new DirectoryComException(AdsiStrings.ErrorMailParametersType, E_ADS_BAD_PARAMETER);

                mailParameters = value;
            }
        }

        public GetExchangeParameterMode Mode
        {
            get { return mode; }
        }

        /// <inheritdoc />
        public override void Execute()
        {
            base.Execute();
            // Runs after base.Execute returns, so it reads only the warnings from the successful
            // API attempt; it relies on that API having set MailParameters.
            mailParameters.AddWarnings(GetWarnings());

            mailParameters.EnableChildContainerModifications();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            string objectDisplayName = BuildTargetObjectDisplayName();
            string format;

            // Both MAILBOX and EXTENDEDMAILBOX use the mailbox wording; every other type uses the
            // mail wording.
            if (MailParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX
                || MailParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_EXTENDEDMAILBOX)
            {
                format = ActionNameTemplates.GetMailboxSettingsPresentCapitalized;
            }
            else
            {
                format = ActionNameTemplates.GetMailSettingsPresentCapitalized;
            }

            return string.Format(CultureInfo.CurrentCulture, format, objectDisplayName);
        }

        protected override bool DoesExecuteOperationExceptionHaveToBeLogged(Exception exception)
        {
            // NotReadyException is only kept out of the log; Execute's handling of the exception
            // itself does not change.
            if (exception is NotReadyException)
            {
                return false;
            }

            return base.DoesExecuteOperationExceptionHaveToBeLogged(exception);
        }
    }
}
