/*
 * Runs Exchange Online PowerShell commands for recipients and copies the changes to the
 * on-premises directory object that directory sync uses as the cloud recipient's source. Get and
 * set mail-parameter operations that fail with a remote ManagementObjectNotFoundException refresh
 * the recipient cache. They retry once if the mail parameters type has changed, and report
 * NotReadyException for a group created moments earlier. After a successful cloud write,
 * UpdateRemoteMailboxProperties writes alias, proxies, mail tip, delivery restrictions and size
 * limits by LDAP to the sync source found by TryGetOnPremisesSyncSource. The nested adapter offers
 * each ExchangeOnlinePSException from a cloud command to a fixed chain of handlers, which can redo
 * the change on-premises by LDAP or remote-mailbox calls. The nested security descriptor provider
 * maps Send As recipient permissions to ACEs and works out mailbox auto-mapping through PowerShell
 * or Autodiscover.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Ews;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;
using Strings = Daldalio.Adaxes.Resources.Strings;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    /// <summary>
    /// Exchange Online variant of the Edge PowerShell API. It holds the configuration settings,
    /// tenant manager and on-premises executor factory, which the nested adapter and security
    /// descriptor provider reach through this instance.
    /// </summary>
    internal class ExchangeOnlinePowerShellApi : ExchangeEdgePowerShellApi
    {
        /// <summary>
        /// Passed on to the mail parameters adapter, whose handlers read
        /// SuppressDirSyncedPropsUpdateWarnings from it before they log warnings about properties
        /// written on-premises.
        /// </summary>
        private readonly IM365ConfigurationSettings configurationSettings;
        /// <summary>
        /// Builds executors for on-premises cmdlets such as Set-RemoteMailbox, and is used only by
        /// ExecuteIdentityPSCommandOnPremise. It is not readonly because Dispose swaps it for null
        /// atomically.
        /// </summary>
        private IPowerShellCommandExecutorFactory onPremiseExecutorFactory;
        /// <summary>
        /// Tenant cache source. When a recipient is not an Azure AD object, the tenant's
        /// DirectorySynchronizationEnabled flag decides whether the recipient itself is treated as
        /// the on-premises sync source.
        /// </summary>
        private readonly IM365TenantManager tenantManager;

        /// <summary>
        /// Wires the process-wide instances of the credential provider, M365 settings and tenant
        /// manager. The on-premises executor factory is created here with an unknown Exchange
        /// version, and Dispose releases it.
        /// </summary>
        public ExchangeOnlinePowerShellApi()
            : this(
                ExchangeOnlinePowerShellCommandExecutorFactory.CreateSingletonWrapper(),
                new ExchangeOnlineAdmObjectReferenceConverterFactory(),
                ExchangeOperationCredentialProvider.Instance,
                M365ConfigurationSettings.Instance,
                new OnPremisePowerShellCommandExecutorFactory(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN),
                M365TenantManager.Instance)
        {
        }

        /// <summary>
        /// Fixes the base API version to ADM_EXCHANGE_ONLINE. The rest of the class assumes the
        /// organization in each context is an ExchangeOnlineOrganization, and the cast in
        /// GetServicePrincipalDisplayName depends on that.
        /// </summary>
        internal ExchangeOnlinePowerShellApi(
            IPowerShellCommandExecutorFactory executorFactory,
            IAdmObjectReferenceConverterFactory objectRefConverterFactory,
            IExchangeOperationCredentialProvider credentialProvider,
            IM365ConfigurationSettings configurationSettings,
            IPowerShellCommandExecutorFactory onPremiseExecutorFactory,
            IM365TenantManager tenantManager)
            : base(
                ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE,
                executorFactory,
                objectRefConverterFactory,
                credentialProvider)
        {
            this.configurationSettings = configurationSettings;
            this.onPremiseExecutorFactory = onPremiseExecutorFactory;
            this.tenantManager = tenantManager;
        }

        public override string Name
        {
            get { return "Exchange Online API"; }
        }

        /// <summary>
        /// Picks a display name for the principal that runs cloud commands. It prefers the logon
        /// name of an operating Azure managed domain that matches the organization's
        /// AzureDomainName, then the principal name of the cached tenant's credential, then the
        /// localized not-available text.
        /// </summary>
        protected override string GetServicePrincipalDisplayName(ExecuteCommandContext context)
        {
            // The cast throws InvalidCastException if the operation's organization is not an
            // online one. Callers must only reach this with Exchange Online contexts.
            ExchangeOnlineOrganization onlineOrganization = (ExchangeOnlineOrganization)context.ExchangeOperation.ExchangeOrganization;
            ManagedDomain managedDomain;
            if (
                !string.IsNullOrEmpty(onlineOrganization.AzureDomainName) 
                && ManagedDomainServices.TryGetManagedDomain(onlineOrganization.AzureDomainName, out managedDomain)
                && managedDomain.Status.IsOperating)
            {
                // The credential returned by GetCredential(true) is cast to the Azure app
                // credential type, so any other credential type here raises InvalidCastException
                // instead of falling back.
                return ((AzureAppDomainCredential)managedDomain.GetCredential(true)).LogonName;
            }

            // The null-conditional chain means a missing tenant, credential or principal name
            // yields the resource text rather than null. Here the tenant is read from the global
            // tenant manager instance, not from the injected field.
            return M365TenantManager.Instance.Cache.GetTenant(onlineOrganization.TenantId)?.Credential?.PrincipalName ?? Adsi.Resources.Strings.NotAvailable;
        }

        /// <summary>
        /// Send As reads and writes for this API go through the nested M365 provider, which uses
        /// Get/Add/Remove-RecipientPermission rather than AD ACL cmdlets.
        /// </summary>
        protected override IPowerShellSecurityDescriptorProvider CreateSecurityDescriptorProvider(ExecuteCommandContext context)
        {
            return new M365SecurityDescriptorProvider(this, context);
        }

        /// <summary>
        /// Fills Identity only when the caller has left it empty. A command that already carries an
        /// identity, such as one re-run by an exception handler, keeps it.
        /// </summary>
        protected override void AddCommonIdentityPSCommandParameters(
            IIdentityPowerShellCommand psCommand,
            IAdmObject targetObject)
        {
            if (string.IsNullOrEmpty(psCommand.Identity))
            {
                psCommand.Identity = GetTargetObjectIdentity(targetObject);
            }
        }

        /// <summary>
        /// The cloud identity comes from GetExchangeOnlineRecipientId. Null means the object is not
        /// an Exchange Online recipient and ends in NotExchangeRecipientException naming the
        /// object. The cast throws InvalidCastException for objects that do not implement
        /// IExchangeRecipient.
        /// </summary>
        protected override string GetTargetObjectIdentity(IAdmObject targetObject)
        {
            string recipientId = ((IExchangeRecipient)targetObject).GetExchangeOnlineRecipientId();
            if (recipientId == null)
            {
                throw new NotExchangeRecipientException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorObjIsNotO365RecipientTemplate,
                        ObjectNameHelper.GetObjectNameForErrorMessage((IADs)targetObject)));
            }

            return recipientId;
        }

        /// <summary>
        /// Reads mail parameters from the cloud, with one recovery path for a not-found error. On
        /// success, for a mailbox whose directory sync has not run yet, it merges the on-premises
        /// proxy addresses into the result, because the cloud copy does not have them yet.
        /// </summary>
        protected override void ExecuteOperation(GetMailParametersOperation operation, ExecuteCommandContext context)
        {
            OnPremiseSyncSourceInfo onPremiseSyncSource;

            try
            {
                // The exception filter below catches only the remote not-found error. Any other
                // ExchangeOnlinePSException, or any other exception, passes through unchanged.
                base.ExecuteOperation(operation, context);
            }
            catch (ExchangeOnlinePSException e)
                when (e.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
            {
                //Rethrow exception unless the mail parameters type of the target has changed.
                ((IExchangeRecipient)operation.TargetObject).UpdateRecipientInfoCache();

                // The recipient cache was refreshed on the line above, so RecipientLocation
                // reflects the current state. Retry and the not-ready check apply only to
                // recipients still located in Exchange Online. Every other recipient falls through
                // to the rethrow.
                if (((IAdmExchangeMailOps2)operation.TargetObject).RecipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE)
                {
                    //Check if the mail parameters type of the target has changed
                    ADM_EXCHANGE_MAILPARAMSTYPE_ENUM mailParamsType = operation.MailParametersType;
                    // Stays false when ReInitMailParametersType throws
                    // NotExchangeRecipientException, so an object that stopped being a recipient
                    // skips the retry and reaches the group check or the rethrow.
                    bool mailParamsTypeChanged = false;
                    try
                    {
                        // Recomputes the type from the refreshed cache. For example, if it was
                        // Mailbox before and MailUser now, the two values differ and the operation
                        // is run again with the new type.
                        operation.ReInitMailParametersType();
                        mailParamsTypeChanged = mailParamsType != operation.MailParametersType;
                    }
                    catch (NotExchangeRecipientException)
                    {
                        //Target is not Exchange recipient anymore
                    }

                    // The retry happens at most once. If the second base call fails, its exception
                    // leaves the catch block directly and is not filtered again.
                    if (mailParamsTypeChanged)
                    {
                        //This exception is supressed and operation executed again. 
                        base.ExecuteOperation(operation, context);
                        return;                        
                    }

                    //Check if new created group (it has created date in last 30 min)
                    if (mailParamsType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP
                        && IsNewM365Group(operation.TargetObject))
                    {
                        // A mail-enabled Microsoft 365 group created less than 30 minutes ago can
                        // still be missing from Exchange Online. The error becomes
                        // NotReadyException instead of a not-found failure.
                        throw new NotReadyException(AdsiStrings.ErrorExchangeOnlineGroupNotCreatedYet);
                    }
                }

                // A bare throw keeps the original remote exception and stack trace for every case
                // not handled above.
                throw; //rethrow exception for objects that is not supported.
            }

            // Runs only after a successful read, and only when a sync source exists (see
            // TryGetOnPremisesSyncSource).
            if (TryGetOnPremisesSyncSource(operation, out onPremiseSyncSource))
            {
                // The merge needs both a mailbox still waiting for its first directory sync and a
                // non-null MailParameters. Otherwise the cloud addresses are returned as read.
                if (IsMailboxWaitingForDirSync(operation) && operation.MailParameters != null)
                {
                    //The mailbox was created recently. DirSync was not performed yet.
                    //So syncing proxies from on-premise
                    operation.MailParameters.EmailAddresses = MergeProxyAddressesWithOnPremise(
                        operation.MailParameters.EmailAddresses,
                        onPremiseSyncSource.AdmObject);
                    // Marks the merged address list as not modifiable, so the returned parameters
                    // carry the combined cloud and on-premises list without allowing edits to it.
                    operation.MailParameters.EmailAddressesModificationEnabled = false;
                }
            }
        }

        /// <summary>
        /// Returns the union of the cloud addresses and the on-premises proxyAddresses values, with
        /// duplicates removed case-insensitively. An on-premises primary whose prefix already has a
        /// cloud primary is added as a non-primary address. When nothing new is added, the original
        /// collection object is returned unchanged.
        /// </summary>
        private static IAdmExchangeProxyAddressModificationCollection MergeProxyAddressesWithOnPremise(
            IAdmExchangeProxyAddressModificationCollection origAddresses,
            IAdmObject targetObject)
        {
            // A missing proxyAddresses attribute yields null, and the cloud collection is then
            // returned as is.
            string[] proxyAddressesOnPremise = AdsiHelper.GetAttributeValues<string>(targetObject, "proxyAddresses", false);
            if (proxyAddressesOnPremise == null)
            {
                return origAddresses;
            }

            // OrdinalIgnoreCase makes a primary and a secondary form of the same address count as
            // one entry. The cloud form is kept because it is added first.
            HashSet<string> proxiesToPut = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> o365PrimaryPrefixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Every cloud entry goes into the set, whatever its modification operation. The
            // operation returned through the out parameter is discarded.
            for (int i = 0; i < origAddresses.Count; i++)
            {
                ADS_PROPERTY_OPERATION_ENUM ignore;
                // The cast to the concrete AdmExchangeProxyAddress throws InvalidCastException if
                // the collection holds another implementation.
                var proxy = (AdmExchangeProxyAddress)origAddresses.GetAddress(i, out ignore);
                if (proxy.IsPrimary)
                {
                    o365PrimaryPrefixes.Add(proxy.Prefix);
                }

                proxiesToPut.Add(proxy.ToString());
            }

            // Becomes true as soon as any on-premises address not in the cloud set is added. With
            // no additions the method keeps the original collection and its modification state.
            bool onPremCountChanged = false;
            foreach (string proxyStr in proxyAddressesOnPremise)
            {
                if (!proxiesToPut.Contains(proxyStr))
                {
                    // Only addresses missing from the cloud set are parsed. Duplicates skip
                    // parsing entirely.
                    var proxy = AdmExchangeProxyAddress.Parse(proxyStr);
                    if (proxy.IsPrimary)
                    {
                        //Prefix check to avoid "There must be only one primary email address for each address policy applied to SMTP addresses." exception during set op for O365 recipients.
                        //Set non primary status for on-premise primary if this prefix is already was registered in the proxies
                        if (o365PrimaryPrefixes.Contains(proxy.Prefix))
                        {
                            proxy.IsPrimary = false;
                        }
                        else
                        {
                            // The first on-premises primary for a prefix that the cloud lacks
                            // stays primary and claims the prefix. Any later on-premises primary
                            // with that prefix is demoted.
                            o365PrimaryPrefixes.Add(proxy.Prefix);
                        }
                    }

                    onPremCountChanged = true;
                    proxiesToPut.Add(proxy.ToString());
                }
            }

            if (!onPremCountChanged)
            {
                return origAddresses;
            }

            // Each string is parsed back into a proxy object. HashSet enumeration order is
            // unspecified, so the rebuilt list need not keep the original order.
            AdmExchangeProxyAddress[] addressesToPut = new AdmExchangeProxyAddress[proxiesToPut.Count];
            int j = 0;
            foreach (string addr in proxiesToPut)
            {
                addressesToPut[j] = AdmExchangeProxyAddress.Parse(addr);
                j++;
            }
            // The new collection copies OverrideOldValues from the original, so later writes treat
            // it as replacing or amending the stored values in the same way.
            AdmExchangeProxyAddressModificationCollection result = new AdmExchangeProxyAddressModificationCollection();
            result.OverrideOldValues = origAddresses.OverrideOldValues;
            result.Init(addressesToPut);

            return result;
        }

        /// <summary>
        /// Same not-found recovery as the Get overload. Copying the changes to the on-premises sync
        /// source happens in the adapter overload below, not in this method.
        /// </summary>
        protected override void ExecuteOperation(SetMailParametersOperation operation, ExecuteCommandContext context)
        {
            try
            {
                base.ExecuteOperation(operation, context);
            }
            catch (ExchangeOnlinePSException e)
                when (e.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
            {
                //Rethrow exception unless the mail parameters type of the target has changed.
                ((IExchangeRecipient)operation.TargetObject).UpdateRecipientInfoCache();

                // Cache refresh and location check as in the Get overload. Only recipients still
                // in Exchange Online are considered for the retry or the not-ready error.
                if (((IAdmExchangeMailOps2)operation.TargetObject).RecipientLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE)
                {
                    //Check if the mail parameters type of the target has changed
                    ADM_EXCHANGE_MAILPARAMSTYPE_ENUM mailParamsType = operation.MailParametersType;
                    // False if ReInitMailParametersType throws NotExchangeRecipientException, so
                    // the flow moves on to the group check.
                    bool mailParamsTypeChanged = false;
                    try
                    {
                        operation.ReInitMailParametersType();
                        mailParamsTypeChanged = mailParamsType != operation.MailParametersType;
                    }
                    catch (NotExchangeRecipientException)
                    {
                        //Target is not Exchange recipient anymore
                    }

                    // A changed type runs the set operation once more with the re-initialized
                    // type. A second failure propagates out of the catch block.
                    if (mailParamsTypeChanged)
                    {
                        //This exception is supressed and operation executed again. 
                        base.ExecuteOperation(operation, context);
                        return;                        
                    }

                    //Check if new created group (it has created date in last 30 min)
                    if (mailParamsType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP
                        && IsNewM365Group(operation.TargetObject))
                    {
                        // A recently created Microsoft 365 group becomes NotReadyException instead
                        // of a not-found error.
                        throw new NotReadyException(AdsiStrings.ErrorExchangeOnlineGroupNotCreatedYet);
                    }
                }

                // Rethrows the original exception for every case the checks above did not turn
                // into a retry or NotReadyException.
                throw; //rethrow exception for objects that is not supported.
            }
        }

        /// <summary>
        /// The base call applies the cloud changes through the adapter and records the saved proxy
        /// and restriction lists on it. Only if it returns without an exception are the same
        /// changes written to the on-premises sync source.
        /// </summary>
        protected override void ExecuteOperation(SetMailParametersOperation operation, IMailParametersExchangeApiAdapter apiAdapter)
        {
            base.ExecuteOperation(operation, apiAdapter);

            OnPremiseSyncSourceInfo onPremiseSyncSource;
            if (TryGetOnPremisesSyncSource(operation, out onPremiseSyncSource))
            {
                UpdateRemoteMailboxProperties(onPremiseSyncSource, operation, apiAdapter);
            }
        }

        /// <summary>
        /// True only for an Azure AD object with adm-AzureGroupType equal to 1 whose whenCreated
        /// lies within 30 minutes of UtcNow. For example, created at 10:00 and checked at 10:20
        /// gives 10:30 &gt; 10:20, which is true. Checked at 10:31 it is false. whenCreated is
        /// compared with a UTC clock.
        /// </summary>
        private static bool IsNewM365Group(IAdmObject admObj)
        {
            TimeSpan interval = TimeSpan.FromMinutes(30);

            if (admObj.DirectoryType != DirectoryType.AzureAD)
            {
                return false;
            }

            // A missing adm-AzureGroupType defaults to 0, so that group is not treated as new.
            if (AdsiHelper.GetAttributeValue<int>(admObj, "adm-AzureGroupType", 0, false) != 1)
            {
                return false;
            }

            // Without whenCreated the age cannot be judged, and the method returns false.
            DateTime? created = AdsiHelper.GetAttributeValue<DateTime?>(admObj, "whenCreated", null, false);
            if (created == null)
            {
                return false;
            }

            return created.Value.Add(interval) > DateTime.UtcNow;
        }

        /// <summary>
        /// Writes the modified mail properties to the on-premise sync source of the target.
        /// </summary>
        private void UpdateRemoteMailboxProperties(
            OnPremiseSyncSourceInfo syncSource,
            SetMailParametersOperation operation,
            IMailParametersExchangeApiAdapter apiAdapter)
        {
            // Only mailbox and resource mailbox parameters are copied on-premises. Every other
            // parameter type returns without touching the sync source.
            if (!(operation.MailParameters is AdmExchangeMailboxParameters) && !(operation.MailParameters is AdmExchangeResourceMailboxParameters))
            {
                return;
            }

            AdmExchangeMailParameters mailParameters = operation.MailParameters;

            // The alias goes to mailNickname only while the mailbox still waits for its first
            // directory sync and only if the alias was part of the modification.
            if (IsMailboxWaitingForDirSync(operation) && mailParameters.AliasModificationEnabled)
            {
                syncSource.AdmObject.Put("mailNickname", mailParameters.Alias);
                // SetInfoSafe turns a COMException into a logged warning. The cloud change has
                // already been committed and is not undone by an on-premises failure.
                SetInfoSafe(syncSource.AdmObject, "mailNickname");
            }

            // SavedProxyAddresses is non-null only when the adapter recorded the final address
            // list from the cloud write. Null means addresses were not changed and the proxy
            // attributes are left alone.
            if (apiAdapter.SavedProxyAddresses != null)
            {
                List<string> updatedProps = new List<string> { "proxyAddresses" };
                // Addresses are converted to strings. Any x500 entries in them are then replaced
                // by the x500 entries already stored on-premises.
                string[] proxies = Array.ConvertAll(apiAdapter.SavedProxyAddresses, proxyAddress => proxyAddress.ToString());
                proxies = PrepareProxyAddressesForOnPremise(proxies, syncSource.AdmObject);
                syncSource.AdmObject.Put("proxyAddresses", AdsiConvert.ToObject(proxies));
                // The primary SMTP address also sets the mail attribute. When the list has no
                // primary SMTP entry, mail keeps its current value and is not committed.
                string smtp = ExtractPrimarySmtpAddress(proxies);
                if (smtp != null)
                {
                    syncSource.AdmObject.Put("mail", smtp);
                    updatedProps.Add("mail");
                }

                // proxyAddresses and, when set, mail are committed together in one SetInfoEx call.
                SetInfoSafe(syncSource.AdmObject, updatedProps.ToArray());
            }

            // The mail tip is written as the default translation, and non-default translations
            // already on the object are kept (see PrepareMailTipForOnPremise).
            if (mailParameters.MailTipModificationEnabled)
            {
                string[] mailTip = PrepareMailTipForOnPremise(mailParameters.MailTip, syncSource.AdmObject);
                syncSource.AdmObject.Put("msExchSenderHintTranslations", AdsiConvert.ToObject(mailTip));
                SetInfoSafe(syncSource.AdmObject, "msExchSenderHintTranslations");
            }

            // Delivery restrictions and size limits are copied only when the mail flow settings,
            // and then each nested group, are flagged as modified.
            if (mailParameters.MailFlowSettingsInternal.IsModificationEnabled)
            {
                var msdr = mailParameters.MailFlowSettingsInternal.MessageDeliveryRestrictionsInternal;
                if (msdr.IsModificationEnabled)
                {
                    // Collects the attribute names Put below so that one SetInfoEx commits them.
                    // Nothing is committed if no restriction changed.
                    List<string> updatedProps = new List<string>();

                    if (apiAdapter.SavedAcceptMessagesOnlyFrom != null)
                    {
                        // The saved Accept list is split into user DNs and group DNs, and both
                        // attributes are replaced even if one list is empty.
                        PutObjectReferencesToAttributes(
                            apiAdapter.SavedAcceptMessagesOnlyFrom,
                            syncSource.AdmObject,
                            "authOrig",
                            "dLMemSubmitPerms");
                        updatedProps.Add("authOrig");
                        updatedProps.Add("dLMemSubmitPerms");
                    }

                    if (apiAdapter.SavedRejectMessagesOnlyFrom != null)
                    {
                        PutObjectReferencesToAttributes(
                            apiAdapter.SavedRejectMessagesOnlyFrom,
                            syncSource.AdmObject,
                            "unauthOrig",
                            "dLMemRejectPerms");
                        updatedProps.Add("unauthOrig");
                        updatedProps.Add("dLMemRejectPerms");
                    }

                    if (msdr.RequireSenderAuthenticationModificationEnabled)
                    {
                        // The flag is stored only when its modification bit is set. Otherwise
                        // msExchRequireAuthToSendTo keeps its on-premises value.
                        syncSource.AdmObject.Put("msExchRequireAuthToSendTo", msdr.RequireSenderAuthentication);
                        updatedProps.Add("msExchRequireAuthToSendTo");
                    }

                    if (updatedProps.Count > 0)
                    {
                        SetInfoSafe(syncSource.AdmObject, updatedProps.ToArray());
                    }
                }

                var mss = mailParameters.MailFlowSettingsInternal.MessageSizeRestrictionsInternal;
                if (mss.IsModificationEnabled)
                {
                    // Size limits are stored in kilobytes through GetKBytes, and each limit is
                    // committed by its own SetInfoSafe call.
                    if (mss.MaxSendSizeModificationEnabled)
                    {
                        syncSource.AdmObject.Put("submissionContLength", mss.MaxSendSizeInternal.GetKBytes());
                        SetInfoSafe(syncSource.AdmObject, "submissionContLength");
                    }

                    if (mss.MaxReceiveSizeModificationEnabled)
                    {
                        syncSource.AdmObject.Put("delivContLength", mss.MaxReceiveSizeInternal.GetKBytes());
                        SetInfoSafe(syncSource.AdmObject, "delivContLength");
                    }
                }
            }
        }

        /// <summary>
        /// Sorts references into user and group DN lists for one pair of attributes. Non-real
        /// references and objects that fail to bind are skipped. Azure AD objects are replaced by
        /// their on-premises sync source, or skipped if they have none. Both attributes are then
        /// Put, even with empty arrays.
        /// </summary>
        private static void PutObjectReferencesToAttributes(
            AdmObjectReference[] objReferences,
            IAdmObject admObject,
            string userDNsAttribute,
            string groupDNsAttribute)
        {
            List<string> userDNs = new List<string>();
            List<string> groupDNs = new List<string>();
            foreach (AdmObjectReference objectReference in objReferences)
            {
                if (objectReference.IsRealObject)
                {
                    IAdmObject obj;
                    try
                    {
                        // A COMException on bind is taken to mean the referenced object is gone,
                        // and the reference is dropped without error.
                        obj = AdmObjectBinder.BindToObject(objectReference, null, false, null);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        // Referenced object does not exist
                        continue;
                    }

                    // The on-premises attributes need on-premises DNs, so a cloud object is
                    // swapped for its sync source before the class check.
                    if (obj.DirectoryType == DirectoryType.AzureAD)
                    {
                        obj = obj.GetOnPremiseSyncSource(false);
                        if (obj == null)
                        {
                            continue;
                        }
                    }

                    // Only the class name group, compared case-insensitively, goes to the group
                    // attribute. Every other class, contacts included, goes to the user attribute.
                    string className = AdsiHelper.GetObjectClassName(obj);
                    if (StringComparer.OrdinalIgnoreCase.Equals(className, "group"))
                    {
                        groupDNs.Add(obj.ObjectInfo.DN.ToString());
                    }
                    else
                    {
                        userDNs.Add(obj.ObjectInfo.DN.ToString());
                    }
                }
            }

            // Put without SetInfo. The caller adds both names to its list and commits them later.
            admObject.Put(userDNsAttribute, userDNs.ToArray());
            admObject.Put(groupDNsAttribute, groupDNs.ToArray());
        }

        /// <summary>
        /// Commits the named attributes and logs any COMException as a warning naming the object
        /// instead of failing. Other exception types still propagate.
        /// </summary>
        private static void SetInfoSafe(IAdmObject admObj, params string[] attributeNames)
        {
            try
            {
                admObj.SetInfoEx(attributeNames);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                string objectName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)admObj);
                Logger.Log(LogEvents.WarningO365ObjectAttributesWerenNotPut, objectName, new LogMessageOptions { Exception = ex });
            }
        }

        /// <summary>
        /// Every mail parameters operation in this API uses the M365 adapter, so cloud command
        /// failures pass through its exception handler chain.
        /// </summary>
        protected override IMailParametersExchangeApiAdapter CreateMailParametersApiAdapter(
            ExecuteCommandContext context)
        {
            return new M365MailParametersExchangeApiAdapter(this, context);
        }

        /// <summary>
        /// Runs Get-MobileDeviceStatistics for the pure recipient's Exchange Online identity and
        /// returns the parsed property sets. A non-recipient target throws from
        /// GetTargetObjectIdentity.
        /// </summary>
        protected override ReadOnlyCollection<MobileDeviceStatisticsPropertySet> GetMailboxMobileDevices(
            GetExchangeMobileDevicesOperation operation,
            ExecuteCommandContext context)
        {
            GetMobileDeviceStatisticsCommand psCommand = new GetMobileDeviceStatisticsCommand(
                GetTargetObjectIdentity(operation.PureRecipient));
            ExecutePSCommand(psCommand, context);
            return psCommand.GetResultObjects();
        }

        /// <summary>
        /// Always returns true after running the move request, so this API always claims the
        /// operation. Failures surface as exceptions, not as false.
        /// </summary>
        protected override bool TryExecuteOperation(CreateMoveMailboxToM365RequestOperation operation)
        {
            ExecuteCommandContext execContext = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, execContext);
            return true;
        }

        /// <summary>
        /// Builds a New-MoveRequest that pulls a mailbox into the cloud. Remote is set, and the
        /// remote host, delivery domain and on-premises credential come from the operation and the
        /// recipient's path.
        /// </summary>
        private void ExecuteOperation(CreateMoveMailboxToM365RequestOperation operation, ExecuteCommandContext context)
        {
            NewMoveRequestCommand psCommand = new NewMoveRequestCommand();

            AddCommonIdentityPSCommandParameters(psCommand, operation.PureRecipient);
            psCommand.Remote = true;
            psCommand.RemoteHostName = operation.MrsProxyHostName;
            psCommand.TargetDeliveryDomain = operation.TargetDeliveryDomain;
            // The cast throws InvalidCastException if the credential provider cannot supply
            // on-premises credentials. The credential is chosen by the recipient's directory path.
            psCommand.RemoteCredential = ((IOnPremiseObjectOperationCredentialProvider)CredentialProvider).GetCredential(operation.PureRecipient.ObjectInfo.Path);

            ExecuteNewMoveMailboxRequestCommand(psCommand, operation.PureRecipient, context);
        }

        /// <summary>
        /// Always returns true, as for the inbound move. Errors are reported by throwing.
        /// </summary>
        protected override bool TryExecuteOperation(CreateMoveMailboxFromM365RequestOperation operation)
        {
            ExecuteCommandContext execContext = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, execContext);
            return true;
        }

        /// <summary>
        /// Outbound variant that moves a mailbox from the cloud to on-premises. It sets OutBound
        /// instead of Remote and adds the target database name.
        /// </summary>
        private void ExecuteOperation(CreateMoveMailboxFromM365RequestOperation operation, ExecuteCommandContext context)
        {
            NewMoveRequestCommand psCommand = new NewMoveRequestCommand();

            AddCommonIdentityPSCommandParameters(psCommand, operation.PureRecipient);
            psCommand.OutBound = true;
            psCommand.RemoteHostName = operation.MrsProxyHostName;
            psCommand.TargetDeliveryDomain = operation.TargetDeliveryDomain;
            psCommand.RemoteCredential = ((IOnPremiseObjectOperationCredentialProvider)CredentialProvider).GetCredential(operation.PureRecipient.ObjectInfo.Path);
            psCommand.RemoteTargetDatabase = operation.TargetDatabaseName;
            ExecuteNewMoveMailboxRequestCommand(psCommand, operation.PureRecipient, context);
        }

        /// <summary>
        /// Converts the cloud mailbox type with Set-Mailbox and sends the recipient a conversion
        /// message. It then updates the on-premises sync source through Set-RemoteMailbox, or
        /// directly through attributes when there is no RemoteMailbox object.
        /// </summary>
        protected override void ExecuteOperation(ConvertMailboxExchangeOperation operation, ExecuteCommandContext context)
        {
            SetMailboxCommand psCommand = new SetMailboxCommand();
            // The same type mapping used for Set-RemoteMailbox below keeps the cloud and
            // on-premises types in step.
            psCommand.MailboxType = RemotePowerShellApi.GetMailboxType(operation.MailboxType);
            AddCommonIdentityPSCommandParameters(psCommand, operation.PureRecipient);
            ExecutePSCommand(psCommand, context);

            ((IExchangeRecipient)operation.TargetObject).SendMessage(
                new ExchangeRecipientMessage("online mailbox converted", operation.MailboxType));

            OnPremiseSyncSourceInfo onPremiseSyncSource;
            if (TryGetOnPremisesSyncSource(operation, out onPremiseSyncSource))
            {
                // The cloud conversion has already succeeded, so a RemoteException from the
                // on-premises update only becomes an operation warning.
                if (onPremiseSyncSource.HasRemoteMailbox)
                {
                    // update remote mailbox
                    try
                    {
                        SetRemoteMailboxCommand onPremPSCommand = new SetRemoteMailboxCommand();
                        onPremPSCommand.MailboxType = RemotePowerShellApi.GetMailboxType(operation.MailboxType);
                        ExecuteIdentityPSCommandOnPremise(onPremPSCommand, onPremiseSyncSource.AdmObject);
                    }
                    catch (RemoteException ex)
                    {
                        string message = ex.Message;
                        // For a shared conversion rejected because of an invalid Type parameter,
                        // the message is wrapped in a template that explains the limitation. Other
                        // errors keep their raw text.
                        if (operation.MailboxType == ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED
                            && PowerShellHelper.IsInvalidParameterException(ex.SerializedRemoteException, "Type"))
                        {
                            string templ = AdsiStrings.ErrorConvertMailboxNotSupportedWithoutUpdatesTemplate;
                            message = string.Format(CultureInfo.CurrentCulture, templ, ex.Message);
                        }

                        // Log warning in operation results
                        operation.AddWarning(message);
                    }
                }
                else if (onPremiseSyncSource.HasRemoteMailboxAttributes)
                {
                    // some instances don't have RemoteMailbox object, but has remote mailbox attributes.
                    SetRemoteMailboxAttributes(
                        onPremiseSyncSource.AdmObject,
                        operation.MailboxType);
                }
            }
        }

        /// <summary>
        /// Writes msExchRecipientTypeDetails and msExchRecipientDisplayType for the target kind. It
        /// then rewrites two bits of msExchRemoteRecipientType and commits everything with one
        /// SetInfo. Unknown kinds return before anything is Put. A COMException from SetInfo is not
        /// caught here.
        /// </summary>
        private static void SetRemoteMailboxAttributes(IAdmObject admObj, ADM_MAILBOXTYPEFORCONVERSION_ENUM mailboxType)
        {
            long typeDetailsFlags;
            switch (mailboxType)
            {
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
                    admObj.Put(
                        "msExchRecipientTypeDetails",
                        2147483648L); // RemoteUserMailbox
                    admObj.Put("msExchRecipientDisplayType", -2147483642); // 0x80000006
                    // Each case sets the value placed into the 0x60 bit range of
                    // msExchRemoteRecipientType: 0, 0x60, 0x20 or 0x40.
                    typeDetailsFlags = 0;
                    break;
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
                    admObj.Put(
                        "msExchRecipientTypeDetails",
                        34359738368L); // RemoteSharedMailbox
                    admObj.Put("msExchRecipientDisplayType", -2147483642); // 0x80000006
                    typeDetailsFlags = 0x60;
                    break;
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
                    admObj.Put(
                        "msExchRecipientTypeDetails",
                        8589934592L); // RemoteRoomMailbox
                    admObj.Put("msExchRecipientDisplayType", -2147481850); // 0x80000706
                    typeDetailsFlags = 0x20;
                    break;
                case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
                    admObj.Put(
                        "msExchRecipientTypeDetails",
                        17179869184L); // RemoteEquipmentMailbox
                    admObj.Put("msExchRecipientDisplayType", -2147481594); // 0x80000806
                    typeDetailsFlags = 0x40;
                    break;
                default:
                    return;
            }

            long remoteType = AdsiHelper.GetLargeIntegerValue(admObj, "msExchRemoteRecipientType");
            // Clears bits 0x20 and 0x40 and then sets the chosen flags, keeping all other bits.
            // For example, 0x64 with room flags gives (0x64 & ~0x60) = 0x04, then 0x04 | 0x20 =
            // 0x24. With regular flags the result is 0x04.
            remoteType = (remoteType & ~0x60L) | typeDetailsFlags;
            admObj.Put("msExchRemoteRecipientType", remoteType);
            admObj.SetInfo();
        }

        /// <summary>
        /// Always returns true after the sync runs. Individual permission failures are swallowed
        /// inside the sync.
        /// </summary>
        protected override bool TryExecuteOperation(SynchronizeSendAsToExchangeOnlineOperation operation)
        {
            ExecuteCommandContext execContext = CreateExecuteCommandContext(operation);
            ExecuteOperation(operation, execContext);
            return true;
        }

        /// <summary>
        /// Makes cloud Send As match the SendAs list read from the recipient's mail parameters. The
        /// desired list drops well-known principals and references the cloud cannot identify. The
        /// current list comes from Get-RecipientPermission without unknown trustees. The difference
        /// is applied as append and delete changes.
        /// </summary>
        private void ExecuteOperation(SynchronizeSendAsToExchangeOnlineOperation operation, ExecuteCommandContext context)
        {
            IMailParametersExchangeApiAdapter apiAdapter = CreateMailParametersApiAdapter(context);
            // The desired list comes from GetMailParameters with no flags. This SendAs value is
            // replaced at 693 by the cloud-side list.
            IAdmObjectReferenceModificationCollection currSendAs =
                ((IAdmExchangeMailParametersOps2)operation.PureRecipient).GetMailParameters(ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAGS_NONE).SendAs;

            List<AdmObjectReference> resolvedRefs = new List<AdmObjectReference>(currSendAs.Count);
            for (int i = 0; i < currSendAs.Count; i++)
            {
                ADS_PROPERTY_OPERATION_ENUM ignore;
                AdmObjectReference reference = AdmObjectReference.ToAdmObjectReference(currSendAs.GetItem(i, out ignore));
                // Well-known SIDs such as Everyone or this-organization are skipped, because they
                // are the same in every organization and cannot be mapped to a tenant principal.
                if (!string.IsNullOrEmpty(reference.ObjectSid))
                {
                    Sid sid = new Sid(reference.ObjectSid);
                    if (sid.IsWellKnown(System.Security.Principal.WellKnownSidType.ThisOrganizationSid) || sid.IsWellKnown(System.Security.Principal.WellKnownSidType.WorldSid))
                    {
                        // Skip well known principals, because they are equal for all orgs.
                        continue;
                    }
                }

                try
                {
                    // The conversion is used only as a test, and its result is discarded. Any
                    // exception removes the reference from the desired set.
                    apiAdapter.PrincipalReferenceConverter.ConvertToApiSpecificObjectId(reference, ConversionType.General);
                }
                catch (Exception)
                {
                    // exclude objects that can not be converted to the Exchange Online identity
                    continue;
                }

                resolvedRefs.Add(reference);
            }

            if (resolvedRefs.Count > 0)
            {
                // Resolution fills in the directory data used by the principal comparer. It is
                // skipped for an empty list.
                AdmObjectReferenceResolver.Instance.ResolveObjectReferences(resolvedRefs);
            }

            // Reads current Send As from the cloud through the M365 provider, then rebuilds a
            // SendAs parameter from those ACEs.
            ADObjectSecurityDescriptor secDescriptor = apiAdapter.SecurityDescriptorProvider.GetADObjectSecurityDescriptor(
                operation.PureRecipient);
            currSendAs = secDescriptor.BuildSendAsParameter();

            List<AdmObjectReference> curr = new List<AdmObjectReference>(currSendAs.Count);
            for (int i = 0; i < currSendAs.Count; i++)
            {
                ADS_PROPERTY_OPERATION_ENUM ignore;
                AdmObjectReference reference = AdmObjectReference.ToAdmObjectReference(currSendAs.GetItem(i, out ignore));
                // References with an UnknownObjectId could not be matched to a directory object
                // and are left out, so they are never scheduled for deletion.
                if (string.IsNullOrEmpty(reference.UnknownObjectId))
                {
                    curr.Add(reference);
                }
            }

            if (curr.Count > 0)
            {
                AdmObjectReferenceResolver.Instance.ResolveObjectReferences(curr);
            }

            // Starts from the desired set and removes every current trustee. Current trustees not
            // found go to removed. For example, desired {A,B} and current {B,C} leave added {A}
            // and removed {C}.
            HashSet<AdmObjectReference> added = new HashSet<AdmObjectReference>(
                resolvedRefs,
                PrincipalReferenceEqualityComparer.Instance);

            HashSet<AdmObjectReference> removed = new HashSet<AdmObjectReference>(curr.Count, PrincipalReferenceEqualityComparer.Instance);
            foreach (AdmObjectReference reference in curr)
            {
                if (!added.Remove(reference))
                {
                    removed.Add(reference);
                }
            }

            // OverrideOldValues is false, so only the explicit append and delete entries change
            // permissions and untouched trustees stay as they are.
            AdmObjectReferenceModificationCollection sendAs = new AdmObjectReferenceModificationCollection();
            sendAs.OverrideOldValues = false;
            foreach (AdmObjectReference reference in added)
            {
                sendAs.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, reference);
            }

            foreach (AdmObjectReference reference in removed)
            {
                sendAs.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, reference);
            }

            // Desired and current already match, so no ACE changes or cmdlets are issued.
            if (sendAs.Count == 0)
            {
                return;
            }

            IList<AceModification> aceModifications = secDescriptor.ConvertSendAsParameterModifications(
                sendAs,
                AdmObjectReferenceResolver.Instance);

            // Each generated permission command gets the recipient's identity and runs separately.
            // An exception from one command is swallowed so the remaining trustees are still
            // processed.
            foreach (IdentityPowerShellCommand cmd in apiAdapter.SecurityDescriptorProvider.ModifyADObjectSecurityDescriptor(
                         aceModifications))
            {
                AddCommonIdentityPSCommandParameters(cmd, operation.PureRecipient);
                try
                {
                    ExecutePSCommand(cmd, context);
                }
                catch (Exception)
                {
                    // errors of permission modification are ignored
                }
            }
        }

        /// <summary>
        /// Disposes the base first, then takes the on-premises factory out of the field atomically.
        /// A repeated or concurrent Dispose sees null and disposes it only once. The factory is
        /// disposed only if it implements IDisposable.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                var factory = Interlocked.Exchange(ref this.onPremiseExecutorFactory, null);
                if (factory != null)
                {
                    (factory as IDisposable)?.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs an identity cmdlet against the on-premises Exchange organization that owns the
        /// target. It uses that organization's credential, fills the identity only if it is empty,
        /// always sets the domain controller, and disposes the executor after the single call.
        /// </summary>
        private void ExecuteIdentityPSCommandOnPremise(IIdentityPowerShellCommand psCommand, IAdmObject targetObject)
        {
            // The organization is looked up from the cached Exchange configuration for the target
            // object. The credential is then chosen for that organization.
            var org = ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries.GetOnPremiseOrganization(
                targetObject);
            var credential = CredentialProvider.GetCredential((ExchangeOrganization)org);

            if (string.IsNullOrEmpty(psCommand.Identity))
            {
                psCommand.Identity = GetTargetObjectOnPremiseIdentity(targetObject);
            }

            psCommand.DomainController = GetDomainControllerParameterValue(targetObject);

            using (IPowerShellCommandExecutor executor = onPremiseExecutorFactory.CreateExecutor(org, credential))
            {
                executor.Execute(psCommand);
            }
        }

        /// <summary>
        /// Drops x500 entries from the incoming list and appends the x500 entries already on the
        /// on-premises object, so those are never lost or replaced. For example, incoming [SMTP:a,
        /// X500:p] and stored [x500:q, smtp:b] give [SMTP:a, x500:q]. Prefixes are compared
        /// case-insensitively.
        /// </summary>
        private static string[] PrepareProxyAddressesForOnPremise(string[] proxyAddresses, IAdmObject admObject)
        {
            string[] x500Addresses = AdsiHelper.GetAttributeValues<string>(admObject, "proxyAddresses", false);
            List<string> enabledProxies = new List<string>(proxyAddresses.Length);
            foreach (string proxyAddress in proxyAddresses)
            {
                AdmExchangeProxyAddress proxy = AdmExchangeProxyAddress.Parse(proxyAddress);
                if (!StringComparer.OrdinalIgnoreCase.Equals(proxy.Prefix, "x500"))
                {
                    enabledProxies.Add(proxyAddress);
                }
            }

            // proxies of the type x500 should be preserved and have to be appended to the new set
            if (x500Addresses != null)
            {
                // The stored list is read before anything is written. A missing attribute leaves
                // just the filtered incoming addresses.
                foreach (string proxyAddress in x500Addresses)
                {
                    AdmExchangeProxyAddress proxy = AdmExchangeProxyAddress.Parse(proxyAddress);
                    if (StringComparer.OrdinalIgnoreCase.Equals(proxy.Prefix, "x500"))
                    {
                        enabledProxies.Add(proxyAddress);
                    }
                }
            }

            return enabledProxies.ToArray();
        }

        /// <summary>
        /// Returns the address part of the first primary SMTP proxy in list order, or null if there
        /// is none. Every entry is parsed, so a malformed string throws from Parse.
        /// </summary>
        private static string ExtractPrimarySmtpAddress(string[] proxyAddresses)
        {
            foreach (string proxyAddress in proxyAddresses)
            {
                var proxy = AdmExchangeProxyAddress.Parse(proxyAddress);
                if (proxy.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP && proxy.IsPrimary)
                {
                    return proxy.Address;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the msExchSenderHintTranslations values. The new tip becomes the entry prefixed
        /// with default: and comes first, followed by every stored entry that does not start with
        /// default:. For example, tip T and stored [default:old, x:y] give [default:T, x:y]. An
        /// empty tip gives [x:y].
        /// </summary>
        private static string[] PrepareMailTipForOnPremise(string value, IAdmObject admObject)
        {
            string msExchSenderHint = null;
            if (!string.IsNullOrEmpty(value))
            {
                msExchSenderHint = "default:" + value;
            }

            string[] hintTranslations = AdsiHelper.GetAttributeValues<string>(
                admObject,
                "msExchSenderHintTranslations",
                false);
            List<string> mailTip = new List<string>();
            if (!string.IsNullOrEmpty(msExchSenderHint))
            {
                mailTip.Add(msExchSenderHint);
            }

            if (hintTranslations != null)
            {
                foreach (string valueTemp in hintTranslations)
                {
                    // The prefix test ignores case, so a stored Default: entry is also dropped and
                    // replaced.
                    if (!valueTemp.StartsWith("default:", StringComparison.OrdinalIgnoreCase))
                    {
                        mailTip.Add(valueTemp);
                    }
                }
            }

            return mailTip.ToArray();
        }

        /// <summary>
        /// Finds the on-premises object a cloud recipient is synced from. An Azure AD recipient
        /// needs a managed domain with on-premises sync enabled and an existing sync source. Any
        /// other recipient is its own source when its tenant has directory sync enabled. A
        /// non-online organization yields false.
        /// </summary>
        private bool TryGetOnPremisesSyncSource(TargetObjectExchangeOperation operation, out OnPremiseSyncSourceInfo result)
        {
            result = null;

            ExchangeOnlineOrganization onlineOrganization = operation.RecipientInfo.Organization as ExchangeOnlineOrganization;
            if (onlineOrganization == null)
            {
                return false;
            }

            if (operation.PureRecipient.DirectoryType == DirectoryType.AzureAD)
            {
                // The cast throws InvalidCastException if the managed domain for an Azure AD
                // object is not an AzureADManagedDomain.
                AzureADManagedDomain managedDomain = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(operation.PureRecipient);
                if (!managedDomain.OnPremiseSyncEnabled)
                {
                    return false;
                }

                IAdmObject sourceObject = operation.PureRecipient.GetOnPremiseSyncSource(false);
                if (sourceObject == null)
                {
                    return false;
                }

                result = new OnPremiseSyncSourceInfo(sourceObject);
                return true;
            }

            // A tenant missing from the cache is treated the same as one without directory sync.
            M365Tenant tenant = tenantManager.Cache.GetTenant(onlineOrganization.TenantId);
            if (tenant == null || !tenant.CompanyInfo.DirectorySynchronizationEnabled)
            {
                return false;
            }

            // For a recipient that is not an Azure AD object, the recipient itself is treated as
            // the on-premises object.
            result = new OnPremiseSyncSourceInfo(operation.PureRecipient);
            return true;
        }

        /// <summary>
        /// Decides whether a mailbox exists in the cloud but has not been through a first directory
        /// sync. The result is true only for the Mailbox parameters type. Azure AD recipients are
        /// judged by their own sync attributes. Other recipients are judged by searching the
        /// tenant's managed domain or, failing that, by tenant and object timestamps.
        /// </summary>
        private bool IsMailboxWaitingForDirSync(MailParametersOperationBase operation)
        {
            if (operation.MailParametersType != ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
            {
                return false;
            }

            if (operation.PureRecipient.DirectoryType == DirectoryType.AzureAD)
            {
                AzureADManagedDomain recipientDomain = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(operation.PureRecipient);
                if (!recipientDomain.OnPremiseSyncEnabled)
                {
                    return false;
                }

                // An Azure AD mailbox with no onPremisesObjectGuid is not linked to on-premises at
                // all, so it is not waiting for sync.
                Guid? onPremisesObjectGuid = AdsiHelper.GetGuidAttributeValue(operation.PureRecipient, "onPremisesObjectGuid", false);
                if (onPremisesObjectGuid == null)
                {
                    return false;
                }

                // A present onPremisesLastSyncDateTime means at least one sync has completed.
                DateTime? onPremisesLastSyncDateTime = AdsiHelper.GetAttributeValue<DateTime?>(operation.PureRecipient, "onPremisesLastSyncDateTime", null, false);
                if (onPremisesLastSyncDateTime != null)
                {
                    return false;
                }

                return true;
            }

            // Here the organization comes from operation.ExchangeOrganization, while
            // TryGetOnPremisesSyncSource reads RecipientInfo.Organization.
            ExchangeOnlineOrganization onlineOrganization = operation.ExchangeOrganization as ExchangeOnlineOrganization;
            if (onlineOrganization == null)
            {
                return false;
            }

            M365Tenant tenant = tenantManager.Cache.GetTenant(onlineOrganization.TenantId);
            if (tenant == null || !tenant.CompanyInfo.DirectorySynchronizationEnabled)
            {
                // first sync not happen yet
                return false;
            }

            // The managed domain is looked up by tenant ID. Only an operating domain is searched.
            // Otherwise the timestamp heuristics below decide.
            if (ManagedDomainServices.TryGetManagedDomain(onlineOrganization.TenantId, out ManagedDomain managedDomain) && managedDomain.Status.IsOperating)
            {
                // Searches synced Azure objects whose onPremisesObjectGuid equals this recipient's
                // GUID. The search result source makes all synced objects visible for that domain.
                foreach (AdmSearchResult syncedObj in DirectorySearcherBuilder
                    .Default(managedDomain)
                    .Criteria(Directory.Criteria.Criteria.Create("onPremisesObjectGuid", new[] { operation.PureRecipient.ObjectInfo.ObjectGuid }, "*"))
                    .PropertiesToLoad("onPremisesLastSyncDateTime")
                    .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible((AzureADManagedDomain)managedDomain))
                    .Build())
                {
                    DateTime? value = syncedObj.GetValue<DateTime?>("onPremisesLastSyncDateTime");
                    if (value != null)
                    {
                        return false;
                    }
                }

                // Reached when no match exists or every match lacks a sync time, and both count as
                // still waiting.
                return true;
            }

            // DateTime.MinValue means the tenant reports no dirsync time, and the creation-time
            // comparison is then skipped.
            DateTime lastDirSyncTime = tenant.CompanyInfo.LastDirSyncTime;
            if (lastDirSyncTime != DateTime.MinValue)
            {
                DateTime whenCreatedLocal = AdsiHelper.GetAttributeValue<DateTime>(operation.PureRecipient, "whenCreated", DateTime.MinValue, false);
                // An object created before the last tenant sync has been synced. For example,
                // created at 09:00 with last dirsync at 10:00 returns false. A missing
                // whenCreated, read as MinValue, skips this test.
                if (whenCreatedLocal != DateTime.MinValue && whenCreatedLocal < lastDirSyncTime)
                {
                    return false;
                }
            }

            // Any stored adm-O365AccountLastDirSyncTime marks the account as already synced.
            var syncTimestamp = AdsiHelper.GetAttributeValue<DateTime?>(operation.PureRecipient, "adm-O365AccountLastDirSyncTime", null, false);
            if (syncTimestamp != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Security descriptor provider that reads and writes Send As through Exchange Online
        /// recipient permission cmdlets. It can also work out mailbox auto-mapping through
        /// PowerShell or Autodiscover.
        /// </summary>
        private class M365SecurityDescriptorProvider : PSSecurityDescriptorProvider
        {
            public M365SecurityDescriptorProvider(
                PowerShellExchangeApi exchangeApi,
                ExecuteCommandContext context)
                : base(exchangeApi, context)
            {
            }

            /// <summary>
            /// Runs Get-RecipientPermission, queues every trustee name and converts them in one
            /// batch. It then maps each permission to an ACE. Trustees that do not resolve, and
            /// entries that are not exactly Send As, are dropped.
            /// </summary>
            public override ADObjectSecurityDescriptor GetADObjectSecurityDescriptor(IAdmObject admObject)
            {
                GetRecipientPermissionCommand psCommand = new GetRecipientPermissionCommand();
                ExecutePSCommand(psCommand, admObject);
                AddUsernamesToResolve(psCommand.Permissions);
                // The batch conversion must run after all names are queued and before ToADAce,
                // because ToObjectReference looks up the converted results.
                PrincipalReferenceConverter.ConvertAllToObjectReferences();

                List<ADAce> aces = new List<ADAce>(psCommand.Permissions.Count);
                foreach (var permission in psCommand.Permissions)
                {
                    ADAce ace = ToADAce(permission);
                    if (ace != null)
                    {
                        aces.Add(ace);
                    }
                }

                return new ADObjectSecurityDescriptor(aces);
            }

            /// <summary>
            /// Null for a trustee that could not be converted, so ToADAce drops it instead of
            /// failing.
            /// </summary>
            protected override AdmObjectReference ToObjectReference(string username)
            {
                AdmObjectReference reference;
                if (PrincipalReferenceConverter.TryGetObjectReference(username, out reference))
                {
                    return reference;
                }

                // return null if the object can't be bound
                return null;
            }

            /// <summary>
            /// Maps one ACE change to a recipient permission cmdlet. Adding an allow or removing a
            /// deny issues Add-RecipientPermission. Removing an allow or adding a deny issues
            /// Remove-RecipientPermission. Any ACE that is not a Send As control-access right
            /// returns null.
            /// </summary>
            protected override IdentityPowerShellCommand ModifyADObjectSecurityDescriptor(
                AceModification aceModification)
            {
                ADAce ace = (ADAce)aceModification.Ace;
                IdentityPowerShellCommand psCommand;
                if (aceModification.ModificationType == AceModificationType.Remove)
                {
                    if (aceModification.Ace.Deny)
                    {
                        psCommand = new AddRecipientPermissionCommand();
                    }
                    else
                    {
                        psCommand = new RemoveRecipientPermissionCommand();
                    }
                }
                else
                {
                    if (aceModification.Ace.Deny)
                    {
                        psCommand = new RemoveRecipientPermissionCommand();
                    }
                    else
                    {
                        psCommand = new AddRecipientPermissionCommand();
                    }
                }

                ((ModifyRecipientPermissionCommand)psCommand).Trustee = PrincipalReferenceConverter.ConvertToApiSpecificObjectId(ace.User, ConversionType.General);

                // Only a control-access ACE with the Send As extended right is expressible. A null
                // ExtendedRight is read as its default value and does not match.
                if (ace.AccessRights == ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS && ace.ExtendedRight.GetValueOrDefault() == ADAceExtendedRight.SendAs)
                {
                    ((ModifyRecipientPermissionCommand)psCommand).AccessRight = RecipientAccessRight.SendAs;
                }
                else
                {
                    return null;
                }

                return psCommand;
            }

            /// <summary>
            /// Tries Get-MailboxPermission first. A null result means that route could not decide,
            /// and Autodiscover is used instead. Both routes return one flag per trustee in trustee
            /// order.
            /// </summary>
            public override bool[] GetMailboxAutoMappingsFor(IAdmObject admObject, IList<AdmObjectReference> trustees)
            {
                bool[] result = GetMailboxMappingsForViaPowerShell(admObject, trustees);
                if (result == null)
                {
                    // Get-MailboxPermission fails if target mailbox is shared and was removed from O365 and still exist on-premises
                    // (typically it happens when the mailbox is member of Retention Policy)
                    // So we use Autodiscover
                    result = GetMailboxMappingsForViaAutodiscovery(admObject, trustees);
                }

                return result;
            }

            /// <summary>
            /// Any exception from Get-MailboxPermission, or a missing user object, returns null so
            /// the caller falls back. Otherwise each trustee is converted, looked up with
            /// Get-Recipient and flagged if its identity appears in DelegateListLink.
            /// </summary>
            private bool[] GetMailboxMappingsForViaPowerShell(IAdmObject admObject, IList<AdmObjectReference> trustees)
            {
                GetMailboxPermissionAsADObjectCommand cmd = new GetMailboxPermissionAsADObjectCommand();
                try
                {
                    ExecutePSCommand(cmd, admObject);
                }
                catch (Exception)
                {
                    // Get-MailboxPermission fails if target mailbox is shared and was removed from O365 and still exist on-premises
                    // (typically it happens when the mailbox is member of Retention Policy)
                    return null;
                }

                ADUserPropertySet user = cmd.User;
                if (user == null)
                {
                    return null;
                }

                // all accounts are not delegated by default
                bool[] result = new bool[trustees.Count];
                // An empty or missing delegate list returns the all-false array at once, without
                // any recipient lookups.
                if (user.DelegateListLink == null || user.DelegateListLink.Length == 0)
                {
                    return result;
                }

                // Ordinal comparison means a recipient identity must match a delegate entry
                // exactly, including case.
                HashSet<string> delegatedUsers = new HashSet<string>(user.DelegateListLink, StringComparer.Ordinal);

                for (int i = 0; i < trustees.Count; i++)
                {
                    AdmObjectReference trustee = trustees[i];
                    string identity = PrincipalReferenceConverter.ConvertToApiSpecificObjectId(trustee, ConversionType.General);

                    if (!string.IsNullOrEmpty(identity))
                    {
                        GetRecipientCommand cmd2 = new GetRecipientCommand();
                        cmd2.Identity = identity;

                        // Null when the trustee is not found or the lookup returns other than
                        // exactly one object, and the trustee's flag then stays false.
                        ReducedRecipientPropertySet recipient = ExecuteGetRecipientCmd(cmd2, admObject);
                        if (recipient != null && delegatedUsers.Contains(recipient.Identity))
                        {
                            result[i] = true;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Resolves the target and each trustee's primary SMTP address, then asks Autodiscover
            /// for each trustee's AlternateMailboxes. A trustee is flagged when the target's
            /// primary SMTP address is among its alternate mailboxes. If the target cannot be
            /// found, the result is all false.
            /// </summary>
            private bool[] GetMailboxMappingsForViaAutodiscovery(IAdmObject admObject, IList<AdmObjectReference> trustees)
            {
                bool[] result = new bool[trustees.Count];

                ReducedRecipientPropertySet targetUser = ExecuteGetRecipientCmd(new GetRecipientCommand(), admObject);
                if (targetUser == null)
                {
                    return result;
                }

                // Kept parallel to trustees so a response's SMTP address can be mapped back to its
                // index. Unresolved trustees leave null entries.
                string[] primarySmtpAddresses = new string[trustees.Count];
                List<string> emails = new List<string>(trustees.Count);
                for (int i = 0; i < trustees.Count; i++)
                {
                    AdmObjectReference trustee = trustees[i];
                    string identity = PrincipalReferenceConverter.ConvertToApiSpecificObjectId(trustee, ConversionType.General);

                    if (!string.IsNullOrEmpty(identity))
                    {
                        GetRecipientCommand cmd2 = new GetRecipientCommand();
                        cmd2.Identity = identity;


                        ReducedRecipientPropertySet recipient = ExecuteGetRecipientCmd(cmd2, admObject);
                        if (recipient != null)
                        {
                            primarySmtpAddresses[i] = recipient.PrimarySmtpAddress;
                            emails.Add(recipient.PrimarySmtpAddress);
                        }
                    }
                }

                if (emails.Count > 0)
                {
                    // The service URL comes from the online PowerShell settings and the
                    // credentials from the command context.
                    AutodiscoverService autodiscover = new AutodiscoverService(new Uri(ExchangeConfigurationSettings.Instance.PowerShellSettings.Online.AutodiscoveryServiceUrl));
                    autodiscover.Credentials = new WebCredentials(Context.Credential);

                    List<UserSettingName> preferedSettings = new List<UserSettingName>();
                    preferedSettings.Add(UserSettingName.AlternateMailboxes);
                    IEnumerable<GetUserSettingsResponse> userSettingsResponse = autodiscover.GetUserSettings(emails, preferedSettings);

                    foreach (var response in userSettingsResponse)
                    {
                        if (response.ErrorCode == AutodiscoverErrorCode.NoError
                            && response.TryGetSettingValue(UserSettingName.AlternateMailboxes, out AlternateMailboxCollection additionalMailboxes))
                        {
                            foreach (AlternateMailbox additionalMailbox in additionalMailboxes.Entries)
                            {
                                // Uses plain string equality, which is case-sensitive, between the
                                // target's primary address and each alternate mailbox. Further
                                // alternates for this response are skipped after the first match.
                                if (targetUser.PrimarySmtpAddress == additionalMailbox.SmtpAddress)
                                {
                                    SetEnableAutomappingFor(result, primarySmtpAddresses, response.SmtpAddress);
                                    break;
                                }
                            }
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Runs Get-Recipient and returns its single result. A remote not-found error, or any
            /// count other than one, returns null. Other exceptions propagate.
            /// </summary>
            private ReducedRecipientPropertySet ExecuteGetRecipientCmd(GetRecipientCommand cmd, IAdmObject admObject)
            {
                try
                {
                    ExecutePSCommand(cmd, admObject);
                }
                catch (ExchangeOnlinePSException e) when (e.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
                {
                    return null;
                }

                var objects = cmd.GetResultObjects();
                if (objects.Count != 1)
                {
                    return null;
                }

                return objects[0];
            }

            /// <summary>
            /// Sets the flag for the first trustee whose stored address matches, ignoring case. For
            /// example, if indexes 1 and 3 share an address, only index 1 is set.
            /// </summary>
            private static void SetEnableAutomappingFor(bool[] states, string[] emails, string emailToEnabled)
            {
                for (int i = 0; i < emails.Length; i++)
                {
                    if (!string.IsNullOrEmpty(emails[i]) && StringComparer.OrdinalIgnoreCase.Equals(emails[i], emailToEnabled))
                    {
                        states[i] = true;
                        break;
                    }
                }
            }

            private void AddUsernamesToResolve(IList<RecipientPermissionPropertySet> permissions)
            {
                foreach (RecipientPermissionPropertySet permission in permissions)
                {
                    AddUsernameToResolve(permission.Trustee);
                }
            }

            /// <summary>
            /// Converts one permission to a Send As ACE. The access rights must be exactly one
            /// SendAs entry, so combined rights are dropped. Deny follows AccessControlType and
            /// IsInherited is copied.
            /// </summary>
            private ADAce ToADAce(RecipientPermissionPropertySet permission)
            {
                AdmObjectReference reference = ToObjectReference(permission.Trustee);
                if (reference == null)
                {
                    return null;
                }

                RecipientAccessRight[] accessRights = permission.AccessRights;
                if (accessRights.Length == 1 && accessRights[0] == RecipientAccessRight.SendAs)
                {
                    return new ADAce(
                        reference,
                        ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS,
                        permission.AccessControlType == System.Security.AccessControl.AccessControlType.Deny,
                        permission.IsInherited)
                    {
                        ExtendedRight = ADAceExtendedRight.SendAs
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// Adapter that runs mail parameter commands in the cloud. When a command fails with
        /// ExchangeOnlinePSException, it lets a chain of handlers redo the change on-premises. It
        /// also exposes the on-premises remote mailbox checks and settings to its handlers.
        /// </summary>
        private class M365MailParametersExchangeApiAdapter : RemotePowerShellApi.RemoteMailParametersExchangeApiAdapter, IMailParametersM365ExchangeApiAdapter
        {
            private readonly IM365ConfigurationSettings configurationSettings;
            private readonly IM365TenantManager tenantManager;

            public M365MailParametersExchangeApiAdapter(ExchangeOnlinePowerShellApi api, ExecuteCommandContext context)
                : base(api, context)
            {
                // Copies the API's settings and tenant manager so the handlers can read them
                // without going back to the API.
                this.configurationSettings = api.configurationSettings;
                this.tenantManager = api.tenantManager;
            }

            /// <summary>
            /// True, with remoteMailboxHolder set, only for a mailbox-enabled recipient whose
            /// on-premises sync source has a RemoteMailbox object. In every other case the out
            /// value stays null.
            /// </summary>
            public bool HasOnPremiseRemoteMailbox(TargetObjectExchangeOperation operation, out IAdmObject remoteMailboxHolder)
            {
                remoteMailboxHolder = null;

                ExchangeOnlinePowerShellApi api = (ExchangeOnlinePowerShellApi)base.Api;
                if (!operation.RecipientInfo.IsMailboxEnabled())
                {
                    return false;
                }

                ExchangeOnlinePowerShellApi.OnPremiseSyncSourceInfo onPremiseSyncSource;
                if (!api.TryGetOnPremisesSyncSource(operation, out onPremiseSyncSource))
                {
                    return false;
                }

                if (!onPremiseSyncSource.HasRemoteMailbox)
                {
                    return false;
                }

                remoteMailboxHolder = onPremiseSyncSource.AdmObject;
                return true;
            }

            /// <summary>
            /// Forwards to the API so on-premises cmdlets run with that organization's credential
            /// and the API's on-premises executor factory.
            /// </summary>
            public void ExecuteIdentityPSCommandOnPremise(
                IIdentityPowerShellCommand command,
                IAdmObject targetObject)
            {
                ((ExchangeOnlinePowerShellApi)Api).ExecuteIdentityPSCommandOnPremise(command, targetObject);
            }

            /// <summary>
            /// Tries the command in the cloud. An ExchangeOnlinePSException is offered to each
            /// handler in order, and the first that returns true ends the search. If none handles
            /// it, the original exception is rethrown. Exceptions of other types are not offered to
            /// the handlers.
            /// </summary>
            public override void ExecuteIdentityPSCommand(
                IIdentityPowerShellCommand command,
                IAdmObject targetObject)
            {
                try
                {
                    // Try execute command in the cloud
                    base.ExecuteIdentityPSCommand(command, targetObject);
                }
                catch (ExchangeOnlinePSException ex)
                {
                    // A new set of handlers is created for each failure, so handlers carry no
                    // state between commands.
                    var exceptionHandlers = GetExecutePSCommandHandlers();

                    bool handled = false;
                    foreach (var handler in exceptionHandlers)
                    {
                        if (handler.HandleException(command, targetObject, ex))
                        {
                            handled = true;
                            break;
                        }
                    }

                    if (!handled)
                    {
                        throw;
                    }
                }
            }

            public IM365ConfigurationSettings ConfigurationSettings => configurationSettings;

            /// <summary>
            /// The order is fixed: the LDAP property handler first, then the archive handler, then
            /// the folder permission helper.
            /// </summary>
            private ExecutePSCommandExceptionHandler[] GetExecutePSCommandHandlers()
            {
                return new ExecutePSCommandExceptionHandler[]
                {
                    new SetReplicatedPropertiesViaLdapExceptionHandler(this),
                    new EnableArchiveMailboxViaRemoteMailboxExceptionHandler(this),
                    new MailboxFolderPermissionExceptionHelper(this)
                };
            }

            /// <summary>
            /// Base for the handlers. HandleException returns true only when the failure was fully
            /// dealt with, so the adapter does not rethrow.
            /// </summary>
            private abstract class ExecutePSCommandExceptionHandler
            {
                private readonly M365MailParametersExchangeApiAdapter apiAdapter;

                protected ExecutePSCommandExceptionHandler(M365MailParametersExchangeApiAdapter apiAdapter)
                {
                    this.apiAdapter = apiAdapter;
                }

                protected M365MailParametersExchangeApiAdapter ApiAdapter => this.apiAdapter;

                public abstract bool HandleException(
                    IIdentityPowerShellCommand command,
                    IAdmObject targetObject,
                    ExchangeOnlinePSException exception);

                /// <summary>
                /// For an Azure AD target this asks for the sync source with a true argument,
                /// unlike the false used elsewhere in this file, and does not check the managed
                /// domain's sync setting. For other targets it returns the target itself when the
                /// operation's tenant has directory sync enabled.
                /// </summary>
                protected bool TryGetOnPremiseSyncSource(IAdmObject targetObject, out IAdmObject result)
                {
                    if (targetObject.DirectoryType == DirectoryType.AzureAD)
                    {
                        result = targetObject.GetOnPremiseSyncSource(true);
                        return result != null;
                    }

                    ExchangeOnlineOrganization onlineOrganization = ApiAdapter.Context.ExchangeOperation.ExchangeOrganization as ExchangeOnlineOrganization;
                    if (onlineOrganization == null)
                    {
                        result = null;
                        return false;
                    }

                    M365Tenant tenant = apiAdapter.tenantManager.Cache.GetTenant(onlineOrganization.TenantId);
                    if (tenant == null || !tenant.CompanyInfo.DirectorySynchronizationEnabled)
                    {
                        result = null;
                        return false;
                    }

                    result = targetObject;
                    return true;
                }

                /// <summary>
                /// True when the remote error is any of four types: an AD scope error, the broad
                /// System.InvalidOperationException, or either of the two unable-to-write-to-AAD
                /// errors.
                /// </summary>
                protected static bool IsADScopeException(ExchangeOnlinePSException exception)
                {
                    if (!exception.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Data.Directory.ADScopeException")
                        && !exception.IsRemoteExceptionInstanceOf("System.InvalidOperationException")
                        && !exception.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Common.LocStrings.UnableToWriteToAadException")
                        && !exception.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.DualWrite.LocStrings.UnableToWriteToAadException"))
                    {
                        return false;
                    }

                    return true;
                }
            }

            /// <summary>
            /// Handles cloud refusals to change directory-synced properties. It strips those
            /// properties from the cloud command, re-runs the rest, and writes them to the
            /// on-premises sync source by LDAP.
            /// </summary>
            private class SetReplicatedPropertiesViaLdapExceptionHandler : ExecutePSCommandExceptionHandler
            {
                public SetReplicatedPropertiesViaLdapExceptionHandler(M365MailParametersExchangeApiAdapter apiAdapter)
                    : base(apiAdapter)
                {
                }

                /// <summary>
                /// Works only for an AD scope style error on a mail recipient set command with a
                /// sync source and at least one mapped changed property. Every property is checked
                /// before anything is written. The remaining cloud changes then run, then the LDAP
                /// writes, then an optional warning.
                /// </summary>
                public override bool HandleException(
                    IIdentityPowerShellCommand command,
                    IAdmObject targetObject,
                    ExchangeOnlinePSException exception)
                {
                    if (!IsADScopeException(exception))
                    {
                        return false;
                    }

                    var mailRecipientCommand = command as SetMailRecipientBaseCommand;
                    if (mailRecipientCommand == null)
                    {
                        return false;
                    }

                    IAdmObject onPremiseSyncSource;
                    if (!TryGetOnPremiseSyncSource(targetObject, out onPremiseSyncSource))
                    {
                        return false;
                    }

                    List<LdapPropertySetter> propertySetters = CreatePropertySetters(
                        mailRecipientCommand.PropertySet,
                        onPremiseSyncSource);
                    if (propertySetters.Count == 0)
                    {
                        return false;
                    }

                    var schema = onPremiseSyncSource.ObjectInfo.GetServerInfo().DirectorySchema;
                    // Three steps per property before any write: clear its modified flag so the
                    // cloud retry leaves it out, throw if the on-premises schema lacks the
                    // attribute, and run the setter's value check, such as the proxy conflict
                    // search.
                    foreach (LdapPropertySetter setter in propertySetters)
                    {
                        // don't generate modification for Exchange API command
                        var psProperty = mailRecipientCommand.PropertySet[setter.PSPropertyName];
                        psProperty.IsValueModified = false;

                        // verify exchange schema is extended
                        setter.EnsurePropertiesExist(schema);

                        // check property modification
                        setter.CheckPropertyValue(psProperty.Value, onPremiseSyncSource);
                    }

                    // retry operation on Exchange API without dir synced properties
                    if (mailRecipientCommand.PropertySet.ContainsModifications())
                    {
                        // The retry goes through the adapter again, so a second failure can reach
                        // the handler chain again, now without the synced properties.
                        ApiAdapter.ExecuteIdentityPSCommand(mailRecipientCommand, targetObject);
                    }

                    // modify dir synced properties via ldap (e.g. Alias, EmailAddress)
                    StringBuilder updatedPropsSb = new StringBuilder();
                    // Each setter commits its own attributes. A failure partway leaves the earlier
                    // properties written and the cloud changes already applied.
                    foreach (LdapPropertySetter setter in propertySetters)
                    {
                        var psProperty = mailRecipientCommand.PropertySet[setter.PSPropertyName];
                        setter.SavePropertyValue(psProperty.Value, onPremiseSyncSource);

                        // Builds a comma-separated list of display names for the warning, for
                        // example: Alias, Email addresses.
                        if (updatedPropsSb.Length != 0)
                        {
                            updatedPropsSb.Append(", ");
                        }

                        updatedPropsSb.Append(setter.PropertyDisplayName);
                    }

                    // The warning is added to the operation log unless the M365 settings suppress
                    // warnings for dir-synced property updates.
                    if (!ApiAdapter.ConfigurationSettings.SuppressDirSyncedPropsUpdateWarnings)
                    {
                        string wrnMessageTempl = AdsiStrings.WarningModifyPropsInO365Template;
                        string wrnMessage = string.Format(CultureInfo.CurrentCulture, wrnMessageTempl, updatedPropsSb);
                        ApiAdapter.Context.ExchangeOperation.AddLogEntry(
                            MessageType.Warning,
                            wrnMessage);
                    }

                    return true;
                }

                /// <summary>
                /// Maps each modified PowerShell property to a setter for its on-premises
                /// attribute. Alias, custom attributes, email addresses and hidden-from-lists apply
                /// to every recipient. Other properties depend on whether the set is a mailbox, a
                /// mail-enabled person or a group.
                /// </summary>
                private List<LdapPropertySetter> CreatePropertySetters(MailRecipientPropertySet propertySet, IAdmObject targetObject)
                {
                    string objClass = AdsiHelper.GetObjectClassName(targetObject);

                    List<LdapPropertySetter> result = new List<LdapPropertySetter>();
                    if (propertySet["Alias"].IsValueModified)
                    {
                        result.Add(
                            new SingleLdapPropertySetter(
                                "Alias",
                                ExchangeParameterNames.Alias,
                                "mailNickname"));
                    }

                    // Custom attributes 1 to 15 map to their LDAP names, and display names come
                    // from the schema for the object's class.
                    for (int i = 1; i <= 15; i++)
                    {
                        string psPropertyName = MailRecipientPropertySet.BuildCustomAttributeName(i);
                        if (propertySet[psPropertyName].IsValueModified)
                        {
                            string ldapPropertyName = AdmExchangeCustomAttributes.GetCustomAttributeName(i);
                            string displayName = PropertyNameHelper.GetDisplayName(
                                ldapPropertyName,
                                objClass,
                                ServiceContext.Instance,
                                null);
                            result.Add(
                                new SingleLdapPropertySetter(
                                    psPropertyName,
                                    displayName,
                                    ldapPropertyName));
                        }
                    }
                    
                    if (propertySet["EmailAddresses"].IsValueModified)
                    {
                        result.Add(
                            new ProxyAddressesLdapPropertySetter());
                    }

                    if (propertySet["HiddenFromAddressListsEnabled"].IsValueModified)
                    {
                        result.Add(
                            new SingleLdapPropertySetter(
                                "HiddenFromAddressListsEnabled",
                                ExchangeParameterNames.HideFromExchangeAddressLists,
                                "msExchHideFromAddressLists"));
                    }

                    // Archive name is mapped only for mailboxes. Mail tip, sender authentication,
                    // accept, reject and send-on-behalf are mapped only for non-mailbox
                    // recipients.
                    if (propertySet is MailboxPropertySet)
                    {
                        // mailbox command/operation
                        if (propertySet["ArchiveName"].IsValueModified)
                        {
                            result.Add(
                                new SingleLdapPropertySetter(
                                    "ArchiveName",
                                    ActionNameTemplates.ArchiveName,
                                    "msExchArchiveName"));
                        }
                    }
                    else
                    {
                        // mail recipient except mailbox
                        if (propertySet["MailTip"].IsValueModified)
                        {
                            result.Add(
                                new MailTipLdapPropertySetter());
                        }

                        if (propertySet["RequireSenderAuthenticationEnabled"].IsValueModified)
                        {
                            result.Add(
                                new SingleLdapPropertySetter(
                                    "RequireSenderAuthenticationEnabled",
                                    ActionNameTemplates.RequireSenderAuthenticationEnabled,
                                    "msExchRequireAuthToSendTo"));
                        }

                        if (propertySet["AcceptMessagesOnlyFromSendersOrMembers"].IsValueModified)
                        {
                            result.Add(
                                new SeparatedDNPropertiesSetter(
                                    "AcceptMessagesOnlyFromSendersOrMembers",
                                    ExchangeParameterNames.AcceptMessageFrom,
                                    "authOrig",
                                    "dLMemSubmitPerms",
                                    ApiAdapter.ObjectReferenceConverter,
                                    AdmObjectReferenceResolver.Instance));
                        }

                        if (propertySet["RejectMessagesFromSendersOrMembers"].IsValueModified)
                        {
                            result.Add(
                                new SeparatedDNPropertiesSetter(
                                    "RejectMessagesFromSendersOrMembers",
                                    ExchangeParameterNames.RejectMessageFrom,
                                    "unauthOrig",
                                    "dLMemRejectPerms",
                                    ApiAdapter.ObjectReferenceConverter,
                                    AdmObjectReferenceResolver.Instance));
                        }

                        if (propertySet["GrantSendOnBehalfTo"].IsValueModified)
                        {
                            result.Add(
                                new DNLdapPropertySetter(
                                    "GrantSendOnBehalfTo",
                                    ExchangeParameterNames.SendOnBehalfOf,
                                    "publicDelegates",
                                    ApiAdapter.ObjectReferenceConverter,
                                    AdmObjectReferenceResolver.Instance));
                        }
                    }

                    // External email address maps to targetAddress only for mail-enabled person
                    // property sets.
                    if (propertySet is MailEnabledPersonPropertySet && propertySet["ExternalEmailAddress"].IsValueModified)
                    {
                        result.Add(
                            new SingleLdapPropertySetter(
                                "ExternalEmailAddress",
                                ExchangeParameterNames.ExternalEmailAddress,
                                "targetAddress"));
                    }

                    // Delivery report, out-of-office, moderation and moderator settings are mapped
                    // only for mail-enabled groups.
                    if (propertySet is MailEnabledGroupPropertySet)
                    {
                        if (propertySet["ReportToManagerEnabled"].IsValueModified)
                        {
                            result.Add(
                                new SingleLdapPropertySetter(
                                    "ReportToManagerEnabled",
                                    ActionNameTemplates.SendDeliveryReportsGroupManager,
                                    "reportToOwner"));
                        }

                        if (propertySet["ReportToOriginatorEnabled"].IsValueModified)
                        {
                            result.Add(
                                new SingleLdapPropertySetter(
                                    "ReportToOriginatorEnabled",
                                    ActionNameTemplates.SendDeliveryReportsMessageOriginator,
                                    "reportToOriginator"));
                        }

                        if (propertySet["SendOofMessageToOriginatorEnabled"].IsValueModified)
                        {
                            result.Add(
                                new SingleLdapPropertySetter(
                                    "SendOofMessageToOriginatorEnabled",
                                    ActionNameTemplates.SendOofMessageOriginator,
                                    "oOFReplyToOriginator"));
                        }

                        if (propertySet["ModerationEnabled"].IsValueModified)
                        {
                            result.Add(
                                new SingleLdapPropertySetter(
                                    "ModerationEnabled",
                                    ExchangeParameterNames.EnableMessageModeration,
                                    "msExchEnableModeration"));
                        }

                        if (propertySet["ModeratedBy"].IsValueModified)
                        {
                            result.Add(
                                new DNLdapPropertySetter(
                                    "ModeratedBy",
                                    ExchangeParameterNames.GroupModerators,
                                    "msExchModeratedByLink",
                                    ApiAdapter.ObjectReferenceConverter,
                                    AdmObjectReferenceResolver.Instance));
                        }

                        if (propertySet["SendModerationNotifications"].IsValueModified)
                        {
                            result.Add(
                                new SendModerationNotificationsPropertySetter());
                        }
                    }

                    return result;
                }

                /// <summary>
                /// Contract for writing one PowerShell property to LDAP. The handler always calls
                /// EnsurePropertiesExist and CheckPropertyValue for every setter before
                /// SavePropertyValue on any of them.
                /// </summary>
                private abstract class LdapPropertySetter
                {
                    public abstract string PSPropertyName { get; }

                    public abstract string PropertyDisplayName { get; }

                    public abstract void SavePropertyValue(object value, IAdmObject targetObject);

                    public abstract void EnsurePropertiesExist(IDirectorySchema schema);

                    /// <summary>
                    /// Most setters need no extra check. The proxy address setter overrides this to
                    /// detect address conflicts.
                    /// </summary>
                    public virtual void CheckPropertyValue(object value, IAdmObject targetObject)
                    {
                    }

                    /// <summary>
                    /// Returns the on-premises DN for a resolved reference. An Azure AD reference
                    /// uses its sync source's DN. Otherwise the reference's own DN value is used.
                    /// UnwillingToPerformException is thrown when no on-premises object exists.
                    /// </summary>
                    protected string ToDNValue(AdmObjectReference reference)
                    {
                        // Reads the directory type from the resolved search result, so references
                        // must be resolved before this is called.
                        if (reference.SearchResult != null && reference.SearchResult.GetValue<int>("adm-DirectoryType") == (int)DirectoryType.AzureAD)
                        {
                            IAdmObject onPremiseSyncSource = GetOnPremiseSyncSource(reference);
                            if (onPremiseSyncSource == null)
                            {
                                throw new UnwillingToPerformException(string.Format(
                                    CultureInfo.CurrentCulture,
                                    DirectoryStrings.ErrorPropertyModificationNoOnPremiseObjectTemplate,
                                    PropertyDisplayName,
                                    reference.ToString(ServiceContext.Instance)));
                            }

                            return onPremiseSyncSource.ObjectInfo.DN.ToString();
                        }

                        string dnValue = reference.ToDNValue();
                        if (string.IsNullOrEmpty(dnValue))
                        {
                            throw new UnwillingToPerformException(string.Format(
                                CultureInfo.CurrentCulture,
                                DirectoryStrings.ErrorPropertyModificationNoOnPremiseObjectTemplate,
                                PropertyDisplayName,
                                reference.ToString(ServiceContext.Instance)));
                        }

                        return dnValue;
                    }

                    /// <summary>
                    /// Binds the reference and returns its on-premises sync source. Only the
                    /// no-such-object error becomes null, as its comment says. Any other exception
                    /// propagates.
                    /// </summary>
                    private static IAdmObject GetOnPremiseSyncSource(AdmObjectReference objReference)
                    {
                        try
                        {
                            IAdmObject admObject = AdmObjectBinder.BindToObject(objReference, null, false);
                            return admObject.GetOnPremiseSyncSource(false);
                        }
                        catch (Exception ex) when (ex.HResult == ComHresult.FromWin32(8240)) // 8240 (0x2030) - ERROR_DS_NO_SUCH_OBJECT
                        {
                            return null;
                        }
                    }
                }

                /// <summary>
                /// Writes one PowerShell property to one LDAP attribute: the value is built, Put
                /// and committed at once.
                /// </summary>
                private class SingleLdapPropertySetter : LdapPropertySetter
                {
                    private readonly string psPropertyName;
                    private readonly string propertyDisplayName;
                    private readonly string ldapPropertyName;

                    public SingleLdapPropertySetter(string psPropertyName, string propertyDisplayName, string ldapPropertyName)
                    {
                        this.psPropertyName = psPropertyName;
                        this.propertyDisplayName = propertyDisplayName;
                        this.ldapPropertyName = ldapPropertyName;
                    }

                    public sealed override string PSPropertyName => this.psPropertyName;

                    public sealed override string PropertyDisplayName => this.propertyDisplayName;

                    /// <summary>
                    /// Each call commits its attribute with its own SetInfoEx, so setters are not
                    /// applied as one transaction.
                    /// </summary>
                    public override void SavePropertyValue(object value, IAdmObject targetObject)
                    {
                        object objValue = BuildLdapValue(value, targetObject);
                        targetObject.Put(this.ldapPropertyName, objValue);
                        targetObject.SetInfoEx(new object[] { this.ldapPropertyName });
                    }

                    /// <summary>
                    /// Throws UnwillingToPerformException naming the property when the schema does
                    /// not define the attribute.
                    /// </summary>
                    public override void EnsurePropertiesExist(IDirectorySchema schema)
                    {
                        var exchAttributeType = schema.TryGetAttributeType(this.ldapPropertyName);
                        if (exchAttributeType == null)
                        {
                            throw new UnwillingToPerformException(
                                string.Format(
                                    CultureInfo.CurrentCulture,
                                    AdsiStrings.ErrorModifyExchangePropExtendSchemaTemplate,
                                    this.propertyDisplayName));
                        }
                    }

                    protected string LdapPropertyName => this.ldapPropertyName;

                    /// <remarks>Should produce value that can be Put in LDAP property</remarks>
                    protected virtual object BuildLdapValue(object value, IAdmObject targetObject)
                    {
                        // Null and empty strings both become null. Any other value, arrays
                        // included, is passed through unchanged.
                        if (value == null)
                        {
                            return null;
                        }

                        string strValue = value as string;
                        if (strValue != null && string.IsNullOrEmpty(strValue))
                        {
                            return null;
                        }

                        return value;
                    }
                }

                /// <summary>
                /// Writes EmailAddresses to proxyAddresses while keeping stored x500 entries,
                /// updates mail from the primary SMTP address, and rejects addresses used by
                /// another object in the forest.
                /// </summary>
                private class ProxyAddressesLdapPropertySetter : SingleLdapPropertySetter
                {
                    public ProxyAddressesLdapPropertySetter()
                        : base("EmailAddresses", ExchangeParameterNames.EmailAddresses, "proxyAddresses")
                    {
                    }

                    /// <summary>
                    /// Looks for objects other than the target, among users, groups, contacts and
                    /// the listed mailbox types, that already hold any of the new addresses. The
                    /// first match throws, naming the address and the object. A null value is
                    /// treated as a removal and is allowed.
                    /// </summary>
                    public override void CheckPropertyValue(object value, IAdmObject targetObject)
                    {
                        string[] proxyAddresses = BuildLdapValue(value, targetObject) as string[];
                        if (proxyAddresses == null)
                        {
                            // removes are always allowed
                            return;
                        }

                        // The filter requires a different objectGuid AND a proxyAddresses value
                        // equal to any of the new addresses.
                        CompoundCriteriaItem unchanged = new CompoundCriteriaItem();
                        unchanged.LogicalOperator = LogicalOperator.And;

                        unchanged.Items.Add(
                            new SimpleCriteriaItem()
                            {
                                Property = "objectGuid",
                                Operator = "ne",
                                Values = { targetObject.ObjectInfo.ObjectGuid.ToByteArray() }
                            });
                        unchanged.Items.Add(SimpleCriteriaItem.CombineWithOr("proxyAddresses", proxyAddresses));

                        // don't allow to use proxyAddresses which are already defined on entity in the forest
                        Directory.Criteria.Criteria filter = new Directory.Criteria.Criteria();
                        filter
                            .AddType("user", unchanged)
                            .AddType("adm-LinkedMailbox", unchanged)
                            .AddType("adm-RoomMailbox", unchanged)
                            .AddType("adm-EquipmentMailbox", unchanged)
                            .AddType("adm-SystemMailbox", unchanged)
                            .AddType("group", unchanged)
                            .AddType("contact", unchanged);

                        // Runs the search across the forest of the target's server and loads only
                        // proxyAddresses for the comparison.
                        IList<AdmSearchResult> objects = InterForestQueries.FindObjectsInForest(
                            targetObject.ObjectInfo.Path.Server,
                            filter,
                            true,
                            "proxyAddresses");
                        if (objects.Count == 0)
                        {
                            return;
                        }

                        // Results are re-checked case-insensitively against the new list, so only
                        // a real shared address raises the conflict.
                        HashSet<string> proxies = new HashSet<string>(proxyAddresses, StringComparer.OrdinalIgnoreCase);
                        foreach (AdmSearchResult entry in objects)
                        {
                            System.Collections.IList origPrxs = AdmSearchResult.ExtractValues(entry, "proxyAddresses");
                            if (origPrxs != null)
                            {
                                foreach (string proxyAddress in origPrxs)
                                {
                                    if (proxies.Contains(proxyAddress))
                                    {
                                        string objPath = ObjectNameHelper.GetObjectNameForErrorMessage(entry.AdsPath);
                                        throw new UnwillingToPerformException(
                                            string.Format(
                                                CultureInfo.CurrentCulture,
                                                AdsiStrings.ErrorProxyAddressConflictTemplate,
                                                proxyAddress,
                                                objPath));
                                    }
                                }
                            }
                        }
                    }

                    /// <summary>
                    /// Puts proxyAddresses and, when there is a primary SMTP address, mail, then
                    /// commits both together. A null value clears proxyAddresses and leaves mail as
                    /// it is.
                    /// </summary>
                    public override void SavePropertyValue(object value, IAdmObject targetObject)
                    {
                        List<string> updatedProps = new List<string> { LdapPropertyName };
                        object objValue = BuildLdapValue(value, targetObject);
                        targetObject.Put(LdapPropertyName, objValue);

                        string[] proxyAddresses = objValue as string[];
                        if (proxyAddresses != null)
                        {
                            string smtp = ExtractPrimarySmtpAddress(proxyAddresses);
                            if (smtp != null)
                            {
                                targetObject.Put("mail", smtp);
                                updatedProps.Add("mail");
                            }
                        }

                        targetObject.SetInfoEx(updatedProps.ToArray());
                    }

                    /// <summary>
                    /// Non-array values pass through. Arrays are reduced to non-x500 entries plus
                    /// stored x500 entries, and an empty result becomes null. Because stored x500
                    /// entries are added back, null only results when there are no new non-x500
                    /// addresses and no stored x500 ones.
                    /// </summary>
                    protected override object BuildLdapValue(object value, IAdmObject targetObject)
                    {
                        object objValue = base.BuildLdapValue(value, targetObject);
                        if (objValue == null)
                        {
                            return null;
                        }

                        string[] proxyAddresses = objValue as string[];
                        if (proxyAddresses == null)
                        {
                            return objValue;
                        }

                        proxyAddresses = PrepareProxyAddressesForOnPremise(proxyAddresses, targetObject);

                        if (proxyAddresses.Length == 0)
                        {
                            return null;
                        }

                        return proxyAddresses;
                    }
                }

                /// <summary>
                /// Writes MailTip as the default translation in msExchSenderHintTranslations.
                /// Stored non-default translations are kept, and null is written when nothing
                /// remains.
                /// </summary>
                private class MailTipLdapPropertySetter : SingleLdapPropertySetter
                {
                    public MailTipLdapPropertySetter()
                        : base("MailTip", ExchangeParameterNames.MailTip, "msExchSenderHintTranslations")
                    {
                    }

                    protected override object BuildLdapValue(object value, IAdmObject targetObject)
                    {
                        // A value that is not a string becomes null, so only the existing
                        // non-default translations are kept.
                        string[] mailTip = PrepareMailTipForOnPremise(value as string, targetObject);

                        if (mailTip.Length == 0)
                        {
                            return null;
                        }

                        return AdsiConvert.ToObject(mailTip);
                    }
                }

                /// <summary>
                /// Writes a list of recipient identities to one DN-valued attribute, converting
                /// each identity to an on-premises DN.
                /// </summary>
                private class DNLdapPropertySetter : SingleLdapPropertySetter
                {
                    private readonly IAdmObjectReferenceConverter objectReferenceConverter;
                    private readonly IAdmObjectReferenceResolver objectReferenceResolver;

                    public DNLdapPropertySetter(string psPropertyName, string propertyDisplayName, string ldapPropertyName, IAdmObjectReferenceConverter objectReferenceConverter, IAdmObjectReferenceResolver objectReferenceResolver)
                        : base(psPropertyName, propertyDisplayName, ldapPropertyName)
                    {
                        this.objectReferenceConverter = objectReferenceConverter;
                        this.objectReferenceResolver = objectReferenceResolver;
                    }

                    protected override object BuildLdapValue(object value, IAdmObject targetObject)
                    {
                        if (value == null)
                        {
                            return null;
                        }

                        // The cast throws InvalidCastException for any value that is not a string
                        // array. An empty array, like null, becomes null.
                        string[] recipients = (string[])value;
                        if (recipients.Length == 0)
                        {
                            return null;
                        }

                        List<string> dnValues = new List<string>(recipients.Length);

                        // All identities are queued and converted in one batch before any lookup.
                        foreach (string recipient in recipients)
                        {
                            objectReferenceConverter.AddApiSpecificObjectId(recipient);
                        }

                        objectReferenceConverter.ConvertAllToObjectReferences();

                        foreach (string recipient in recipients)
                        {
                            AdmObjectReference objectReference;
                            // Any identity that does not convert, or converts to something other
                            // than a real object, stops the whole write with
                            // UnwillingToPerformException naming that identity.
                            if (!objectReferenceConverter.TryGetObjectReference(recipient, out objectReference)
                                || !objectReference.IsRealObject)
                            {
                                throw new UnwillingToPerformException(
                                    string.Format(
                                        CultureInfo.CurrentCulture,
                                        DirectoryStrings.ErrorPropertyModificationNoOnPremiseObjectTemplate,
                                        PropertyDisplayName,
                                        recipient));
                            }

                            // Resolved one reference at a time, so ToDNValue can read its search
                            // result. The separated setter resolves all references in one call
                            // instead.
                            this.objectReferenceResolver.ResolveObjectReferences(
                                new AdmObjectReference[] { objectReference });
                            string dnValue = ToDNValue(objectReference);

                            dnValues.Add(dnValue);
                        }

                        return dnValues.ToArray();
                    }
                }

                /// <summary>
                /// Writes SendModerationNotifications to msExchModerationFlags as the integer value
                /// of the enum.
                /// </summary>
                private class SendModerationNotificationsPropertySetter : SingleLdapPropertySetter
                {
                    public SendModerationNotificationsPropertySetter()
                        : base(
                            "SendModerationNotifications",
                            ExchangeParameterNames.ModerationNotificationsOptions,
                            "msExchModerationFlags")
                    {
                    }

                    protected override object BuildLdapValue(object value, IAdmObject targetObject)
                    {
                        if (value == null)
                        {
                            return null;
                        }

                        // Unboxing accepts only a boxed value of this enum or of its underlying
                        // integer type. Anything else throws InvalidCastException.
                        return (int)(ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM)value;
                    }
                }

                /// <summary>
                /// Writes one recipient list to two DN attributes, groups to one and everything
                /// else to the other, as with the Accept and Reject sender lists.
                /// </summary>
                private class SeparatedDNPropertiesSetter : LdapPropertySetter
                {
                    private readonly string psPropertyName;
                    private readonly string propertyDisplayName;
                    private readonly string usersLdapPropertyName;
                    private readonly string groupsLdapPropertyName;
                    private readonly IAdmObjectReferenceConverter objectReferenceConverter;
                    private readonly IAdmObjectReferenceResolver objectReferenceResolver;

                    public SeparatedDNPropertiesSetter(
                        string psPropertyName,
                        string propertyDisplayName,
                        string usersLdapPropertyName,
                        string groupsLdapPropertyName,
                        IAdmObjectReferenceConverter objectReferenceConverter,
                        IAdmObjectReferenceResolver objectReferenceResolver)
                    {
                        this.psPropertyName = psPropertyName;
                        this.propertyDisplayName = propertyDisplayName;
                        this.usersLdapPropertyName = usersLdapPropertyName;
                        this.groupsLdapPropertyName = groupsLdapPropertyName;
                        this.objectReferenceConverter = objectReferenceConverter;
                        this.objectReferenceResolver = objectReferenceResolver;
                    }

                    public override string PSPropertyName => psPropertyName;

                    public override string PropertyDisplayName => propertyDisplayName;

                    /// <summary>
                    /// Puts both attributes, using null for an empty side, and commits them in one
                    /// SetInfoEx. Writing only groups therefore also clears the user attribute.
                    /// </summary>
                    public override void SavePropertyValue(object value, IAdmObject targetObject)
                    {
                        List<string> usersLdapPropertyValues = new List<string>();
                        List<string> groupsLdapPropertyValues = new List<string>();

                        SplitLdapValues(value, usersLdapPropertyValues, groupsLdapPropertyValues);

                        targetObject.Put(
                            usersLdapPropertyName,
                            usersLdapPropertyValues.Count == 0 ? null : usersLdapPropertyValues.ToArray());
                        targetObject.Put(
                            groupsLdapPropertyName,
                            groupsLdapPropertyValues.Count == 0 ? null : groupsLdapPropertyValues.ToArray());
                        targetObject.SetInfoEx(new string[] { usersLdapPropertyName, groupsLdapPropertyName });
                    }

                    /// <summary>
                    /// Both attributes must exist in the schema. Otherwise
                    /// UnwillingToPerformException names the property.
                    /// </summary>
                    public override void EnsurePropertiesExist(IDirectorySchema schema)
                    {
                        var usersAttributeType = schema.TryGetAttributeType(usersLdapPropertyName);
                        var groupsAttributeType = schema.TryGetAttributeType(groupsLdapPropertyName);
                        if (usersAttributeType == null || groupsAttributeType == null)
                        {
                            throw new UnwillingToPerformException(
                                string.Format(
                                    CultureInfo.CurrentCulture,
                                    AdsiStrings.ErrorModifyExchangePropExtendSchemaTemplate,
                                    this.propertyDisplayName));
                        }
                    }

                    /// <summary>
                    /// Converts all identities in one batch, resolves all references in one call,
                    /// then splits their DNs by object type. Any unconvertible or non-real identity
                    /// throws before anything is split. Null or empty input leaves both lists
                    /// empty.
                    /// </summary>
                    private void SplitLdapValues(object value, List<string> usersLdapPropertyValues, List<string> groupsLdapPropertyValues)
                    {
                        if (value == null)
                        {
                            return;
                        }

                        string[] recipients = (string[])value;
                        if (recipients.Length == 0)
                        {
                            return;
                        }

                        foreach (string recipient in recipients)
                        {
                            objectReferenceConverter.AddApiSpecificObjectId(recipient);
                        }

                        objectReferenceConverter.ConvertAllToObjectReferences();

                        List<AdmObjectReference> objectReferences = new List<AdmObjectReference>(recipients.Length);

                        foreach (string recipient in recipients)
                        {
                            AdmObjectReference objectReference;
                            if (!objectReferenceConverter.TryGetObjectReference(recipient, out objectReference)
                                || !objectReference.IsRealObject)
                            {
                                throw new UnwillingToPerformException(
                                    string.Format(
                                        CultureInfo.CurrentCulture,
                                        DirectoryStrings.ErrorPropertyModificationNoOnPremiseObjectTemplate,
                                        PropertyDisplayName,
                                        recipient));
                            }

                            objectReferences.Add(objectReference);
                        }

                        // IsGroup and ToDNValue both read each reference's SearchResult, so
                        // resolution must come before the split loop.
                        this.objectReferenceResolver.ResolveObjectReferences(objectReferences);

                        foreach (AdmObjectReference objectReference in objectReferences)
                        {
                            string dnValue = ToDNValue(objectReference);
                            if (IsGroup(objectReference))
                            {
                                groupsLdapPropertyValues.Add(dnValue);
                            }
                            else
                            {
                                usersLdapPropertyValues.Add(dnValue);
                            }
                        }
                    }

                    /// <summary>
                    /// A reference without a search result is not recognized as a group and goes to
                    /// the user attribute.
                    /// </summary>
                    private static bool IsGroup(AdmObjectReference objectReference)
                    {
                        if (objectReference.SearchResult == null)
                        {
                            return false;
                        }

                        return StringComparer.OrdinalIgnoreCase.Equals(objectReference.SearchResult.ObjectType, "group");
                    }
                }
            }

            /// <summary>
            /// Handles archive enable or disable when the cloud refuses it for a synced mailbox, by
            /// enabling or disabling the archive on the on-premises remote mailbox instead.
            /// </summary>
            private class EnableArchiveMailboxViaRemoteMailboxExceptionHandler : ExecutePSCommandExceptionHandler
            {
                public EnableArchiveMailboxViaRemoteMailboxExceptionHandler(M365MailParametersExchangeApiAdapter apiAdapter)
                    : base(apiAdapter)
                {
                }

                /// <summary>
                /// Enable-Mailbox must have failed with a ProvisioningValidationException, and
                /// Disable-Mailbox with an AD scope style error. Both also need a sync source, an
                /// on-premises Exchange organization and the Archive switch. Every other command
                /// returns false.
                /// </summary>
                public override bool HandleException(
                    IIdentityPowerShellCommand command,
                    IAdmObject targetObject,
                    ExchangeOnlinePSException exception)
                {
                    {
                        EnableMailboxCommand cmd = command as EnableMailboxCommand;
                        if (cmd != null)
                        {
                            if (!exception.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.ObjectModel.ProvisioningValidationException"))
                            {
                                return false;
                            }

                            IAdmObject targetAdmObject;
                            if (!TryGetOnPremiseSyncSource(targetObject, out targetAdmObject))
                            {
                                return false;
                            }

                            if (!HasOnPremiseExchangeOrganization(targetAdmObject))
                            {
                                return false;
                            }

                            if (!cmd.Archive)
                            {
                                return false;
                            }

                            return TryEnableArchiveOnRemoteMailbox(targetAdmObject);
                        }
                    }

                    {
                        DisableMailboxCommand cmd = command as DisableMailboxCommand;
                        if (cmd != null)
                        {
                            if (!IsADScopeException(exception))
                            {
                                return false;
                            }

                            IAdmObject targetAdmObject;
                            if (!TryGetOnPremiseSyncSource(targetObject, out targetAdmObject))
                            {
                                return false;
                            }

                            if (!HasOnPremiseExchangeOrganization(targetAdmObject))
                            {
                                return false;
                            }

                            if (!cmd.Archive)
                            {
                                return false;
                            }

                            return TryDisableArchiveOnRemoteMailbox(targetAdmObject);
                        }
                    }

                    return false;
                }

                /// <summary>
                /// True when the cached Exchange configuration has an on-premises organization for
                /// the object.
                /// </summary>
                private static bool HasOnPremiseExchangeOrganization(IAdmObject admObject)
                {
                    var queries = ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries;

                    OnPremiseExchangeOrganization organization;
                    if (!queries.TryGetOnPremiseOrganization(admObject, out organization))
                    {
                        return false;
                    }

                    return true;
                }

                /// <summary>
                /// Enables the archive through the remote mailbox interface. A
                /// RecipientTaskException is accepted only when msExchArchiveName and
                /// msExchArchiveGUID both already exist on the object. Any other RemoteException is
                /// rethrown. False means the object has no remote mailbox.
                /// </summary>
                private bool TryEnableArchiveOnRemoteMailbox(IAdmObject targetObject)
                {
                    IAdmExchangeRemoteMailboxOps remotemailbox = targetObject as IAdmExchangeRemoteMailboxOps;
                    if (remotemailbox == null)
                    {
                        return false;
                    }

                    if (!remotemailbox.HasRemoteMailbox())
                    {
                        return false;
                    }

                    try
                    {
                        // The call runs with the argument set shown. Only a RemoteException is
                        // examined, and other exception types propagate to the adapter.
                        remotemailbox.EnableRemoteMailboxEx(null, null, false, false, true, null, null);
                    }
                    catch (RemoteException ex)
                    {
                        if (ex.SerializedRemoteException != null && PowerShellHelper.IsInstanceOfType(
                                ex.SerializedRemoteException,
                                "Microsoft.Exchange.Management.Tasks.RecipientTaskException"))
                        {
                            if (!AdsiHelper.DoesAttributeExist(targetObject, "msExchArchiveName")
                                || !AdsiHelper.DoesAttributeExist(targetObject, "msExchArchiveGUID"))
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }

                    // On success a fixed warning is logged unless the M365 settings suppress
                    // warnings for dir-synced property updates.
                    if (!ApiAdapter.ConfigurationSettings.SuppressDirSyncedPropsUpdateWarnings)
                    {
                        ApiAdapter.Context.ExchangeOperation.AddLogEntry(
                            MessageType.Warning,
                            AdsiStrings.WarningModifyPropsInO365EnableArchive);
                    }

                    return true;
                }

                /// <summary>
                /// Disables the archive through the second remote mailbox interface. Exceptions
                /// from the call are not caught. False is returned only when the object has neither
                /// the interface nor a remote mailbox.
                /// </summary>
                private bool TryDisableArchiveOnRemoteMailbox(IAdmObject targetObject)
                {
                    IAdmExchangeRemoteMailboxOps2 remotemailbox = targetObject as IAdmExchangeRemoteMailboxOps2;
                    if (remotemailbox == null)
                    {
                        return false;
                    }

                    if (!((IAdmExchangeRemoteMailboxOps)remotemailbox).HasRemoteMailbox())
                    {
                        return false;
                    }

                    // Called with true, and on success a warning is logged unless suppressed.
                    remotemailbox.DisableRemoteMailboxEx(true);

                    if (!ApiAdapter.ConfigurationSettings.SuppressDirSyncedPropsUpdateWarnings)
                    {
                        ApiAdapter.Context.ExchangeOperation.AddLogEntry(
                            MessageType.Warning,
                            AdsiStrings.WarningModifyPropsInO365DisableArchive);
                    }

                    return true;
                }
            }

            /// <summary>
            /// Never reports a failure as handled. When Add-MailboxFolderPermission rejects the
            /// user as an invalid external ID and that user resolves to an object that is not a
            /// recipient, it throws NotExchangeRecipientException. Otherwise it returns false and
            /// the original error is rethrown.
            /// </summary>
            private class MailboxFolderPermissionExceptionHelper : ExecutePSCommandExceptionHandler
            {
                public MailboxFolderPermissionExceptionHelper(M365MailParametersExchangeApiAdapter apiAdapter)
                    : base(apiAdapter)
                {
                }

                public override bool HandleException(IIdentityPowerShellCommand command, IAdmObject targetObject, ExchangeOnlinePSException exception)
                {
                    AddMailboxFolderPermissionCommand cmd = command as AddMailboxFolderPermissionCommand;
                    if (cmd != null && exception.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Management.StoreTasks.InvalidExternalUserIdException"))
                    {
                        string identity = cmd.PropertySet.User;
                        if (string.IsNullOrEmpty(identity))
                        {
                            return false;
                        }

                        // The user identity is queued and converted on its own before the lookup.
                        ApiAdapter.PrincipalReferenceConverter.AddApiSpecificObjectId(identity);
                        ApiAdapter.PrincipalReferenceConverter.ConvertAllToObjectReferences();

                        AdmObjectReference reference;
                        if (!ApiAdapter.PrincipalReferenceConverter.TryGetObjectReference(identity, out reference) || !reference.IsRealObject)
                        {
                            return false;
                        }

                        IAdmObject obj;
                        try
                        {
                            // A COMException on bind is taken to mean the object no longer exists,
                            // and the original error is then rethrown.
                            obj = AdmObjectBinder.BindToObject(reference, null, false);
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            // Referenced object does not exist
                            return false;
                        }

                        IExchangeRecipient recipient = obj as IExchangeRecipient;
                        if (recipient == null)
                        {
                            return false;
                        }

                        // A fast recipient info lookup is enough here. A null result or recipient
                        // type None raises the clearer not-recipient error.
                        ExchangeRecipientInfo recipientInfo = recipient.GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult);

                        // throw 'not recipient' exception if the target is not a recipient
                        if (recipientInfo == null || recipientInfo.RecipientType == ExchangeRecipientType.None)
                        {
                            throw new NotExchangeRecipientException(
                                string.Format(
                                    CultureInfo.CurrentCulture,
                                    AdsiStrings.ErrorObjIsNotO365RecipientTemplate,
                                    ObjectNameHelper.GetObjectNameForErrorMessage((IADs)obj)));
                        }
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Wraps the on-premises object found for a cloud recipient and answers whether it has a
        /// RemoteMailbox object or only remote-mailbox type attributes.
        /// </summary>
        private class OnPremiseSyncSourceInfo
        {
            private readonly IAdmObject admObject;

            public OnPremiseSyncSourceInfo(IAdmObject admObject)
            {
                this.admObject = admObject;
            }

            public IAdmObject AdmObject => this.admObject;

            /// <summary>
            /// False when the object does not support the remote mailbox interface. Otherwise the
            /// interface's own check decides.
            /// </summary>
            public bool HasRemoteMailbox
            {
                get
                {
                    IAdmExchangeRemoteMailboxOps remoteMailboxOps = this.admObject as IAdmExchangeRemoteMailboxOps;
                    if (remoteMailboxOps == null)
                    {
                        return false;
                    }

                    return remoteMailboxOps.HasRemoteMailbox();
                }
            }

            /// <summary>
            /// Tests msExchRecipientTypeDetails with RecipientTypeDetails.IsRemoteMailbox.
            /// ExecuteOperation for conversion uses it when there is no RemoteMailbox object.
            /// </summary>
            public bool HasRemoteMailboxAttributes => RecipientTypeDetails.IsRemoteMailbox(
                AdsiHelper.GetLargeIntegerValue(this.admObject, "msExchRecipientTypeDetails"));
        }
    }
}
