/*
 * Reads and writes a user's automatic-reply settings through EWS on an on-premises Exchange
 * organization. The constructor captures the recipient's Exchange version, mail address and SID
 * once. GetOofSettings and SetOofSettings each build an operation object and hand it to
 * ExecuteEwsOperation. That method picks matching servers and tries them in order until one call
 * succeeds. For every attempt the operation opens a fresh service binding, sets the caller's
 * credential and impersonates the recipient by SID. Network failures move on to the next server,
 * while SOAP faults end the attempt.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.WebServices
{
    /// <summary>
    /// Provides methods for reading and setting user settings for automatic replies
    /// (out-of-office settings, OOF) via EWS.
    /// </summary>
    internal class OofSettingsManager
    {
        #region Fields

        /// <summary>
        /// Wrapped with ComHresult.FromWin32 for two failures: no suitable server was found, or no
        /// server could be reached.
        /// </summary>
        private const int NoSuchObjectWin32Error = 8245;
        /// <summary>
        /// HRESULT given to the error raised when EWS reports an access-denied fault.
        /// </summary>
        private const int AccessDeniedHresult = unchecked((int)0x80070005);

        /// <summary>
        /// These fields are filled only by the constructor and never changed afterwards. The mail
        /// address and SID may stay null here, and they are checked only when an operation needs
        /// them.
        /// </summary>
        private string recipientEmail;
        private Sid recipientSid;
        private AdmVersion recipientExchangeVersion;
        private OnPremiseExchangeOrganization exchangeOrganization;
        private NetworkCredential credential;

        #endregion

        #region Interface

        /// <summary>
        /// Initializes the manager.
        /// </summary>
        /// <param name="recipient">The user whose OOF settings will be managed.</param>
        /// <param name="exchangeOrganization">The Exchange organization that
        /// contains the recipient.</param>
        /// <param name="credential">Credential to use when sending an EWS request.
        /// If null, default credentials of the caller are used.</param>
        public OofSettingsManager(
            IAdmObject recipient, OnPremiseExchangeOrganization exchangeOrganization,
            NetworkCredential credential
        )
        {
            // The attribute reads below go through the object returned here, not the argument as
            // passed.
            recipient = recipient.AsNonPipelined();

            // This version is used in two places: its major part filters candidate servers, and it
            // appears in the no-server error message.
            this.recipientExchangeVersion = ExchangeVersionHelper.GetRecepientExchangeVersion(recipient);

            this.recipientEmail = AdsiHelper.GetAttributeValue<string>(recipient, "mail", null);
            byte[] sidBytes = AdsiHelper.GetAttributeValue<byte[]>(recipient, "objectSid", null);
            // When objectSid is missing, recipientSid stays null and construction still succeeds.
            // The failure is deferred to the RecipientSid property.
            if (sidBytes != null)
            {
                this.recipientSid = new Sid(sidBytes, 0);
            }

            this.exchangeOrganization = exchangeOrganization;
            this.credential = credential;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Throws InvalidOperationException naming the mail attribute when the address is null or
        /// empty. Because of this, Get and Set fail before any server is contacted.
        /// </summary>
        private string RecipientEmail
        {
            get
            {
                if (string.IsNullOrEmpty(this.recipientEmail))
                {
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.CurrentCulture, AdsiStrings.ErrorGetRecipientPropertyTemplate,
                            PropertyNameHelper.GetDisplayName("mail", "user")
                        )
                    );
                }

                return this.recipientEmail;
            }
        }

        /// <summary>
        /// Same rule as RecipientEmail, but for a missing objectSid.
        /// </summary>
        private Sid RecipientSid
        {
            get
            {
                if (this.recipientSid == null)
                {
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.CurrentCulture, AdsiStrings.ErrorGetRecipientPropertyTemplate,
                            PropertyNameHelper.GetDisplayName("objectSid", "user")
                        )
                    );
                }

                return this.recipientSid;
            }
        }

        /// <summary>
        /// Result is set inside the operation's Execute. ExecuteEwsOperation throws unless some
        /// server succeeded, so a value returned here always comes from a successful call.
        /// </summary>
        public AdmExchangeMailboxAutoReplyConfiguration GetOofSettings()
        {
            GetOofEwsOperation operation = new GetOofEwsOperation(this.RecipientEmail, this.RecipientSid, this.credential);
            ExecuteEwsOperation(operation);
            return operation.Result;
        }

        /// <summary>
        /// The configuration is converted into a request by SetOofEwsOperation. A server that
        /// answers with an error class causes an InvalidOperationException to propagate from here.
        /// </summary>
        public void SetOofSettings(AdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration)
        {
            SetOofEwsOperation operation = new SetOofEwsOperation(autoReplyConfiguration, this.RecipientEmail, this.RecipientSid, this.credential);
            ExecuteEwsOperation(operation);
        }

        /// <summary>
        /// Tries the suitable servers in availability order and stops at the first success.
        /// Failures of type WebException are collected and logged, SOAP faults are raised at once,
        /// and the method throws if no server succeeded.
        /// </summary>
        private void ExecuteEwsOperation(EwsOperation operation)
        {
            List<ExchangeServer> exchangeServers = this.GetSuitableExchangeServers();

            // The message shows only the major version: for example, a recipient on version 15.1
            // yields "15.x".
            if (exchangeServers.Count == 0)
            {
                throw new DirectoryComException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorFindExchangeServerWithEwsTemplate,
                        this.recipientExchangeVersion.Major.ToString(CultureInfo.InvariantCulture) + ".x"
                    ),
                    ComHresult.FromWin32(NoSuchObjectWin32Error)
                );
            }

            // Holds one line per failed server in the form "name: message", with lines separated
            // by newlines.
            StringBuilder earlierExceptionsMessageBuilder = new StringBuilder();

            bool success = false;
            foreach (ExchangeServer exchangeServer in exchangeServers)
            {
                try
                {
                    // The first success breaks the loop, so later servers are never contacted.
                    operation.Execute(exchangeServer);
                    success = true;
                    break;
                }
                catch (WebException webException)
                {
                    // Only WebException counts as a failure that is retried on the next server.
                    if (earlierExceptionsMessageBuilder.Length > 0)
                    {
                        earlierExceptionsMessageBuilder.AppendLine();
                    }

                    earlierExceptionsMessageBuilder.AppendFormat(
                        CultureInfo.CurrentCulture, "{0}: {1}", exchangeServer.DisplayName, webException.Message
                    );
                }
                catch (SoapException soapException)
                {
                    // SOAP faults are never retried on other servers. A fault whose message starts
                    // with the access-denied type name becomes a DirectoryComException naming the
                    // credential's user; any other fault is rethrown unchanged.
                    if (soapException.Message.StartsWith(
                        "Microsoft.Exchange.Data.Storage.AccessDeniedException", StringComparison.Ordinal)
                    )
                    {
                        throw new DirectoryComException(
                            string.Format(
                                CultureInfo.CurrentCulture, AdsiStrings.ErrorAccessDeniedFullAccessTemplate,
                                NetworkCredentialHelper.ExtractUserName(this.credential)
                            ),
                            AccessDeniedHresult
                        );
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Failures are logged as a warning when a later server succeeded, and as an error
            // otherwise. Example: if server A times out and server B succeeds, one warning line
            // "A: …" is logged and the method returns normally.
            if (earlierExceptionsMessageBuilder.Length > 0)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture, AdsiStrings.ErrorConnectEwsServersTemplate,
                    earlierExceptionsMessageBuilder
                );
                Logger.Log((success ? MessageType.Warning : MessageType.Error), message);
            }

            // Reached only when every server failed with a WebException, because every other
            // exception has already left the method.
            if (!success)
            {
                throw new DirectoryComException(
                    AdsiStrings.ErrorConnectEwsAnyServer, ComHresult.FromWin32(NoSuchObjectWin32Error)
                );
            }
        }

        /// <summary>
        /// Keeps the availability order of the organization's list and removes servers that cannot
        /// take the call.
        /// </summary>
        private List<ExchangeServer> GetSuitableExchangeServers()
        {
            ReadOnlyCollection<ExchangeServer> allExchangeServers = this.exchangeOrganization.GetServersSortedByAvailability();

            List<ExchangeServer> suitableExchangeServers = new List<ExchangeServer>(allExchangeServers.Count);

            foreach (ExchangeServer exchangeServer in allExchangeServers)
            {
                // A server qualifies only if its major version equals the recipient's, it has the
                // ClientAccess role bit, and it has an EWS endpoint. For example, a 14.x server is
                // skipped for a 15.x recipient even if it is available.
                if (exchangeServer.ExactVersion.Major == this.recipientExchangeVersion.Major
                    && (exchangeServer.Roles & ExchangeServerRoles.ClientAccess) != 0
                    && exchangeServer.ExchangeWebServicesEndpoint != null
                )
                {
                    suitableExchangeServers.Add(exchangeServer);
                }
            }

            return suitableExchangeServers;
        }

        #region EwsOperation

        /// <summary>
        /// Base for a single EWS call. The public Execute(ExchangeServer) prepares the binding and
        /// then calls the protected abstract overload, where subclasses build the request and keep
        /// any result. The recipient data is passed in already checked by the outer properties.
        /// </summary>
        private abstract class EwsOperation
        {
            private NetworkCredential credential;
            private string recipientEmail;
            private Sid recipientSid;

            protected abstract void Execute(ExchangeServiceBinding serviceBinding);

            protected EwsOperation(string recipientEmail, Sid recipientSid, NetworkCredential credential)
            {
                this.credential = credential;
                this.recipientEmail = recipientEmail;
                this.recipientSid = recipientSid;
            }

            protected NetworkCredential Credential
            {
                get
                {
                    return this.credential;
                }
            }
            
            protected string RecipientEmail
            {
                get
                {
                    return this.recipientEmail;
                }
            }

            protected Sid RecipientSid
            {
                get
                {
                    return this.recipientSid;
                }
            }

            public void Execute(ExchangeServer exchangeServer)
            {
                // A new binding is created for each server attempt and disposed afterwards, so no
                // binding state carries over to the next server.
                using (ExchangeServiceBinding serviceBinding = new ExchangeServiceBinding())
                {
                    // A null credential means the binding uses the default credentials of the
                    // current process or thread. Otherwise the given credential is sent.
                    if (this.Credential == null)
                    {
                        serviceBinding.UseDefaultCredentials = true;
                    }
                    else
                    {
                        serviceBinding.Credentials = this.Credential;
                    }

                    // The endpoint is never null here, because GetSuitableExchangeServers drops
                    // servers without one.
                    serviceBinding.Url = exchangeServer.ExchangeWebServicesEndpoint.ToString();

                    this.Execute(serviceBinding);
                }
            }
        }

        #endregion

        #region GetOofEwsOperation

        /// <summary>
        /// Fetches the settings and converts them into an AdmExchangeMailboxAutoReplyConfiguration.
        /// The converted value is available through Result after Execute.
        /// </summary>
        private class GetOofEwsOperation : EwsOperation
        {
            private AdmExchangeMailboxAutoReplyConfiguration result;

            public GetOofEwsOperation(string recipientEmail, Sid recipientSid, NetworkCredential credential)
                : base(recipientEmail, recipientSid, credential)
            {
            }

            protected override void Execute(
                ExchangeServiceBinding serviceBinding
            )
            {
                GetUserOofSettingsRequest request = new GetUserOofSettingsRequest();

                // The request carries the recipient's SID as the connecting SID for Exchange
                // impersonation, while the binding's credentials authenticate the call.
                serviceBinding.ExchangeImpersonation = new ExchangeImpersonationType();
                serviceBinding.ExchangeImpersonation.ConnectingSID = new ConnectingSIDType()
                { SID = this.RecipientSid.ToString() };

                request.Mailbox = new EmailAddress()
                { Address = this.RecipientEmail };

                // response.OofSettings is used below without a null check.
                GetUserOofSettingsResponse response = serviceBinding.GetUserOofSettings(request);

                this.result = new AdmExchangeMailboxAutoReplyConfiguration();

                this.result.AutoReplyState = ConvertOofState(response.OofSettings.OofState);

                // Start and end times are copied only for the scheduled state with a duration
                // present. In every other case they keep the new configuration's defaults.
                if (this.result.AutoReplyState == ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED
                    && response.OofSettings.Duration != null
                )
                {
                    this.result.StartTime = response.OofSettings.Duration.StartTime;
                    this.result.EndTime = response.OofSettings.Duration.EndTime;
                }

                // A missing internal or external reply leaves that message unset instead of
                // failing.
                if (response.OofSettings.InternalReply != null)
                {
                    this.result.InternalMessage = response.OofSettings.InternalReply.Message;
                }

                this.result.ExternalAudience = ConvertExternalAudience(response.OofSettings.ExternalAudience);

                if (response.OofSettings.ExternalReply != null)
                {
                    this.result.ExternalMessage = response.OofSettings.ExternalReply.Message;
                }
            }

            public AdmExchangeMailboxAutoReplyConfiguration Result
            {
                get
                {
                    return result;
                }
            }

            /// <summary>
            /// Any state not listed maps to disabled.
            /// </summary>
            private static ADM_EXCHANGE_OOFSTATETYPE_ENUM ConvertOofState(OofState from)
            {
                switch (from)
                {
                    case OofState.Disabled:
                        return ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED;
                    case OofState.Enabled:
                        return ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_ENABLED;
                    case OofState.Scheduled:
                        return ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED;
                    default:
                        return ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED;
                }
            }

            /// <summary>
            /// Any audience not listed maps to none.
            /// </summary>
            private static ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM ConvertExternalAudience(ExternalAudience from)
            {
                switch (from)
                {
                    case ExternalAudience.None:
                        return ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE;
                    case ExternalAudience.Known:
                        return ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_KNOWN;
                    case ExternalAudience.All:
                        return ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL;
                    default:
                        return ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE;
                }
            }
        }

        #endregion

        #region SetOofEwsOperation

        /// <summary>
        /// Converts a configuration into a SetUserOofSettings request and raises
        /// InvalidOperationException when the server answers with the error response class.
        /// </summary>
        private class SetOofEwsOperation : EwsOperation
        {
            private AdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration;

            public SetOofEwsOperation(
                AdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration, string recipientEmail, Sid recipientSid,
                NetworkCredential credential
            )
                : base(recipientEmail, recipientSid, credential)
            {
                this.autoReplyConfiguration = autoReplyConfiguration;
            }

            protected override void Execute(
                ExchangeServiceBinding serviceBinding
            )
            {
                SetUserOofSettingsRequest request = new SetUserOofSettingsRequest();

                serviceBinding.ExchangeImpersonation = new ExchangeImpersonationType();
                serviceBinding.ExchangeImpersonation.ConnectingSID = new ConnectingSIDType()
                { SID = this.RecipientSid.ToString() };

                request.Mailbox = new EmailAddress()
                { Address = this.RecipientEmail };

                request.UserOofSettings = new UserOofSettings();
                request.UserOofSettings.OofState = ConvertOofState(this.autoReplyConfiguration.AutoReplyState);

                // A Duration is sent only for the scheduled state. Each bound is omitted when it
                // has no value or equals DateTime.MinValue, so for example a MinValue start with a
                // real end sends only EndTime.
                if (this.autoReplyConfiguration.AutoReplyState == ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED)
                {
                    request.UserOofSettings.Duration = new Duration();

                    DateTime? startTime = (DateTime?)this.autoReplyConfiguration.StartTime;
                    if (startTime.HasValue && startTime.Value != DateTime.MinValue)
                    {
                        request.UserOofSettings.Duration.StartTime = startTime.Value;
                    }

                    DateTime? endTime = (DateTime?)this.autoReplyConfiguration.EndTime;
                    if (endTime.HasValue && endTime.Value != DateTime.MinValue)
                    {
                        request.UserOofSettings.Duration.EndTime = endTime.Value;
                    }
                }

                // Both reply bodies are always sent, even when the message is null.
                request.UserOofSettings.InternalReply = new ReplyBody();
                request.UserOofSettings.InternalReply.Message = this.autoReplyConfiguration.InternalMessage;

                request.UserOofSettings.ExternalAudience = ConvertExternalAudience(this.autoReplyConfiguration.ExternalAudience);
                request.UserOofSettings.ExternalReply = new ReplyBody();
                request.UserOofSettings.ExternalReply.Message = this.autoReplyConfiguration.ExternalMessage;

                SetUserOofSettingsResponse response = serviceBinding.SetUserOofSettings(request);
                // A null response or response message counts as success. The
                // InvalidOperationException thrown here is not a WebException, so it is not
                // retried and leaves ExecuteEwsOperation directly.
                if (response != null && response.ResponseMessage != null
                    && response.ResponseMessage.ResponseClass == ResponseClassType.Error
                )
                {
                    throw new InvalidOperationException(response.ResponseMessage.MessageText);
                }
            }

            /// <summary>
            /// Values not listed fall back to Disabled, matching the read direction.
            /// </summary>
            private static OofState ConvertOofState(ADM_EXCHANGE_OOFSTATETYPE_ENUM from)
            {
                switch (from)
                {
                    case ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED:
                        return OofState.Disabled;
                    case ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_ENABLED:
                        return OofState.Enabled;
                    case ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED:
                        return OofState.Scheduled;
                    default:
                        return OofState.Disabled;
                }
            }

            /// <summary>
            /// Values not listed fall back to None, matching the read direction.
            /// </summary>
            private static ExternalAudience ConvertExternalAudience(ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM from)
            {
                switch (from)
                {
                    case ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE:
                        return ExternalAudience.None;
                    case ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_KNOWN:
                        return ExternalAudience.Known;
                    case ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL:
                        return ExternalAudience.All;
                    default:
                        return ExternalAudience.None;
                }
            }
        }

        #endregion

        #endregion
    }
}
