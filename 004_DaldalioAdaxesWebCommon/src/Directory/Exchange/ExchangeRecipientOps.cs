/*
 * Exposes the mail settings of one directory object by casting the object wrapped in an
 * AdmTopWrapper to interop interfaces and calling them, mostly through asynchronous delegate
 * invocation. Most readers go through the private GetMailParametersAsync: it returns a cached
 * parameters object when given a known key and otherwise fetches a fresh one, with error tracing
 * and exception normalization. The public GetMailParametersAsync fetches fresh parameters, caches
 * them and returns the cache key as ParametersKey, so callers can pass that key to the per-feature
 * getters and reuse the same loaded object. Full Access results are built in three passes over an
 * index-aligned array of nested builder objects.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Provides access to Exchange recipient settings.
    /// </summary>
    public class ExchangeRecipientOps : IExchangeRecipientOps
    {
        #region Fields
        /// <summary>
        /// Every operation reads this wrapper's wrapped object and casts it to whichever interop
        /// interface it needs, so a cast or ping can fail when the object lacks that interface.
        /// </summary>
        private AdmTopWrapper admTopWrapper;
        private IExchangeMailParametersConverter mailParametersConverter;
        /// <summary>
        /// Holds loaded parameter objects under string keys; the public getter adds to it and the
        /// keyed private getter reads from it.
        /// </summary>
        private IExchangeMailParametersCache mailParametersCache;
        private IResourceProvider resourceProvider;
        private readonly IAdsiConvert adsiConvert;
        private ILogger logger;
        /// <summary>
        /// Used only when Full Access permissions are requested with auto-mapping details, to learn
        /// why auto-mapping cannot be enabled for each trustee.
        /// </summary>
        private IExchangeAutoMappingUtils autoMappingUtils;
        private IAdmObjectProvider admObjectProvider;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="admTopWrapper">An <see cref="AdmTopWrapper"/> that wraps an underlying ADSI object.</param>
        /// <param name="mailParametersConverter">The Exchange mail parameters converter.</param>
        /// <param name="mailParametersCache">The Exchange mail parameters cache.</param>
        /// <param name="resourceProvider">The resource provider.</param>
        /// <param name="adsiConvert">The ADSI conversion provider.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="autoMappingUtils">The auto mapping utils.</param>
        public ExchangeRecipientOps(AdmTopWrapper admTopWrapper,
            IExchangeMailParametersConverter mailParametersConverter, IExchangeMailParametersCache mailParametersCache,
            IResourceProvider resourceProvider, IAdsiConvert adsiConvert, ILogger logger, IExchangeAutoMappingUtils autoMappingUtils, IAdmObjectProvider admObjectProvider)
        {
            // Each dependency is checked in turn, and the first null one throws
            // ArgumentNullException, so a constructed instance has every field set.
            if (admTopWrapper == null)
            {
                throw new ArgumentNullException("admTopWrapper");
            }
            if (mailParametersConverter == null)
            {
                throw new ArgumentNullException("mailParametersConverter");
            }
            if (mailParametersCache == null)
            {
                throw new ArgumentNullException("mailParametersCache");
            }
            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }
            if (adsiConvert == null)
            {
                throw new ArgumentNullException("adsiConvert");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (autoMappingUtils == null)
            {
                throw new ArgumentNullException("autoMappingUtils");
            }
            if (admObjectProvider == null)
            {
                throw new ArgumentNullException(nameof(admObjectProvider));
            }
            this.admTopWrapper = admTopWrapper;
            this.mailParametersConverter = mailParametersConverter;
            this.mailParametersCache = mailParametersCache;
            this.resourceProvider = resourceProvider;
            this.adsiConvert = adsiConvert;
            this.logger = logger;
            this.autoMappingUtils = autoMappingUtils;
            this.admObjectProvider = admObjectProvider;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the admin wrapper.
        /// </summary>
        protected AdmTopWrapper AdmTopWrapper
        {
            // Exposes the wrapper to derived classes; members in this class also read it through
            // this property rather than the field.
            get { return admTopWrapper; }
        }
        #endregion

        #region IExchangeRecipientOps members

        /// <summary>
        /// Gets the type of the exchange recipient.
        /// </summary>
        public ADM_EXCHANGERECIPIENTTYPE_ENUM RecipientType
        {
            get
            {
                // The cast is not guarded, so an object without this interface makes the getter
                // throw.
                return ((IAdmExchangeMailOps)AdmTopWrapper.GetWrappedObject()).RecipientType;
            }
        }

        /// <summary>
        /// Gets the exchange recipient location.
        /// </summary>
        public ADM_EXCHANGERECIPIENTLOCATION_ENUM RecipientLocation
        {
            get
            {
                return ((IAdmExchangeMailOps2)AdmTopWrapper.GetWrappedObject()).RecipientLocation;
            }
        }

        /// <summary>
        /// Gets the version of the exchange recipient.
        /// </summary>
        /// <returns>Exchange version of recipient</returns>
        public ADM_EXCHANGE_VERSION ExchangeVersion
        {
            get
            {
                IAdmExchangeRecipientVersion wrappedObject;
                try
                {
                    // The ping call confirms that the object supports this interface before
                    // ExchangeVersion is read; if the cast or the ping throws, the recipient is
                    // reported as unsupported rather than failing.
                    wrappedObject = (IAdmExchangeRecipientVersion)AdmTopWrapper.GetWrappedObject();
                    wrappedObject.PingIAdmExchangeRecipientVersion();
                }
                catch (Exception)
                {
                    return ADM_EXCHANGE_VERSION.ADM_EXCHANGE_VERSION_UNSUPPORTED;
                }

                return wrappedObject.ExchangeVersion;
            }
        }

        /// <summary>
        /// Gets the Exchange mailbox type
        /// </summary>
        public ADM_EXCHANGE_MAILBOXTYPE_ENUM MailboxType
        {
            get
            {
                // Any exception from the casts, the ping or the MailboxType read is swallowed, and
                // NONE is returned in its place.
                try
                {
                    IAdmExchangeMailboxOps2 wrappedObject =
                        (IAdmExchangeMailboxOps2) (IAdmExchangeMailboxOps) AdmTopWrapper.GetWrappedObject();
                    wrappedObject.PingIAdmExchangeMailboxOps2();
                    return wrappedObject.MailboxType;
                }
                catch (Exception)
                {
                    return ADM_EXCHANGE_MAILBOXTYPE_ENUM.ADM_EXCHANGE_MAILBOXTYPE_NONE;
                }
            }
        }

        /// <summary>
        /// This method mail-enables the object with the specified parameters.
        /// </summary>
        /// <param name="parameters">An instance of the <see cref="ExchangeMailEnableParameters"/> class 
        /// specifying the mail-enabling parameters.</param>
        /// <returns>Returns the <see cref="OperationResult" /> which contains the result
        /// of the mail-enable operation.</returns>
        public Task<OperationResult> MailEnableAsync(ExchangeMailEnableParameters parameters)
        {
            // The executor binds a delegate to MailEnable on the wrapped object, so the call can
            // be run through the Begin/End pattern below.
            MailDisableExecutor executor = new MailDisableExecutor((IAdmExchangeMailOps)AdmTopWrapper.GetWrappedObject());
            // FromAsync passes parameters as the single argument to BeginMailEnable, which splits
            // it into alias, address, address type and administrative group path.
            Task task = Task.Factory.FromAsync(
                executor.BeginMailEnable,
                executor.EndMailEnbale,
                parameters,
                null);
            // The task and the method name are handed to ExecuteTaskSafe, which produces the
            // OperationResult returned to the caller.
            return this.AdmTopWrapper.ExecuteTaskSafe(task, "ExchangeRecipientOps.MailEnableAsync");
        }


        /// <summary>
        /// Gets Exchange mail parameters
        /// </summary>
        public async Task<ExchangeMailParameters> GetMailParametersAsync()
        {
            // A null key bypasses the cache, so this call always goes to the directory for fresh
            // parameters.
            IAdmExchangeMailParameters admMailParameters = await GetMailParametersAsync(null, false).ConfigureAwait(false);

            // The new key is placed on the result so later calls such as GetUsageInfoAsync or
            // GetSendAsAsync can reuse this same object instead of reloading it.
            string parametersKey = mailParametersCache.Add(admMailParameters);
            ExchangeMailParameters result = ConvertToMailParameters(admMailParameters);
            result.ParametersKey = parametersKey;

            // Runs after conversion because it fills LinkedMasterAccount on the already converted
            // result; it returns at once for objects whose class is not adm-LinkedMailbox.
            await SetLinkedMasterAccount(result).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Returns the key of the linked mailbox, or null when there is none.
        /// </summary>
        public async Task<DirectoryObjectKey> GetLinkedMailboxKey()
        {
            // The as cast yields null when the loaded parameters do not implement the linked
            // mailbox info interface, which is handled by the null check below.
            var admMailParameters = await GetMailParametersAsync(null, false) as Adaxes.Adsi.Exchange.IAdmExchangeLinkedMailboxInfo;
            if (admMailParameters != null && admMailParameters.LinkedMailbox != null)
            {
                // The converted reference is cast to ConcreteDirectoryObjectReference to read its
                // Key, so any other reference type returned by the converter would throw.
                return ((ConcreteDirectoryObjectReference)this.adsiConvert.ToDirectoryObjectReference(admMailParameters.LinkedMailbox)).Key;
            }
            return null;
        }


        /// <summary>
        /// Gets usage info parameters of Exchange mailbox.
        /// </summary>
        /// <param name="parametersKey">Parameters key (could be <see langword="null" />).</param>
        /// <returns>
        /// A <see cref="ExchangeUsageInfoParameter"/> object containing the mailbox usage info parameters.
        /// </returns>
        public async Task<ExchangeUsageInfoParameter> GetUsageInfoAsync(string parametersKey)
        {
            // With a known key the cached parameters are reused; with a null or empty key they are
            // fetched again.
            IAdmExchangeMailParameters admMailParameters = await GetMailParametersAsync(parametersKey, false);
            ExchangeMailboxUsageInfo usageInfo = null;

            // Usage info exists only on mailbox parameters; for other types usageInfo stays null,
            // but warnings are still returned.
            if (admMailParameters.ParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
            {
                IAdmExchangeMailboxParameters admMailboxParameters =
                    (IAdmExchangeMailboxParameters)admMailParameters;

                usageInfo = mailParametersConverter.ConvertFromMailboxUsageInfoAdmParameters(
                    admMailboxParameters.UsageInfo);
            }

            // Warnings come from the parameters object, not from the converted usage info, so they
            // are reported even when usage info is null.
            string[] warnings = admMailParameters.GetWarnings();

            return new ExchangeUsageInfoParameter(usageInfo, warnings);
        }


        /// <summary>
        /// Gets auto-reply parameters of Exchange mailbox.
        /// </summary>
        /// <param name="parametersKey">Parameters key (could be <see langword="null" />).</param>
        /// <returns>
        /// A <see cref="ExchangeAutomaticRepliesParameter"/> object containing the mailbox auto-reply parameters.
        /// </returns>
        public async Task<ExchangeAutomaticRepliesParameter> GetAutoReplyAsync(string parametersKey)
        {
            IAdmExchangeMailParameters admMailParameters = await GetMailParametersAsync(parametersKey, false);
            ExchangeMailboxAutoReplyConfiguration autoReplyConfiguration = null;

            // As with usage info, only mailbox parameters carry an auto-reply configuration; other
            // types return a null configuration along with any warnings.
            if (admMailParameters.ParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
            {
                IAdmExchangeMailboxParameters admMailboxParameters =
                    (IAdmExchangeMailboxParameters)admMailParameters;

                autoReplyConfiguration = mailParametersConverter.ConvertFromAutoReplyAdmParameters(
                    admMailboxParameters.AutoReplyConfiguration);
            }
            string[] warnings = admMailParameters.GetWarnings();

            return new ExchangeAutomaticRepliesParameter(autoReplyConfiguration, warnings);
        }


        /// <summary>
        /// Gets the "Send As" permission list of Exchange mail parameters
        /// </summary>
        /// <param name="parametersKey">Parameters key (could be <see langword="null" />).</param>
        /// <returns>Returns array of referencies to security principals to who this Exchange mail parameters granted with "Send As" permissions</returns>
        public async Task<ExchangeDirectoryObjectReferencesParameter> GetSendAsAsync(string parametersKey)
        {
            // Unlike the mailbox-only getters, Send As is read from the base parameters interface,
            // so it works for every parameters type.
            IAdmExchangeMailParameters admMailParameters = await GetMailParametersAsync(parametersKey, false);

            DirectoryObjectReference[] sendAs =
                mailParametersConverter.ConvertFromAdmObjectReferenceCollection(admMailParameters.SendAs);

            string[] warnings = admMailParameters.GetWarnings();

            return new ExchangeDirectoryObjectReferencesParameter(sendAs, warnings);
        }


        /// <summary>
        /// Gets the calendar permission list of Exchange mail parameters
        /// </summary>
        /// <param name="parametersKey">Parameters key (could be <see langword="null" />).</param>
        /// <returns>Returns an array of <see cref="ExchangeCalendarPermission"/> object containing calendar permissions.</returns>
        public async Task<ExchangeCalendarPermissionsParameter> GetCalendarPermissionAsync(string parametersKey)
        {
            IAdmExchangeMailParameters admMailParameters = await GetMailParametersAsync(parametersKey, false);

            // Calendar permissions are read only from mailbox parameters; any other type throws
            // WebApiException instead of returning an empty result.
            if (admMailParameters.ParametersType != ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
            {
                throw new WebApiException("Unexpected exchange mail parameters type");
            }

            IAdmExchangeMailboxParameters2 admMailbox2Parameters;
            // If the mailbox parameters do not implement the second interface version, the cast
            // throws and the method returns null rather than a parameters object.
            try
            {
                admMailbox2Parameters = (IAdmExchangeMailboxParameters2)admMailParameters;
            }
            catch (Exception)
            {
                return null;
            }

            ExchangeCalendarPermission[] calendarPermissions = mailParametersConverter.ConvertFromAdmCalendarPermissionsCollection(admMailbox2Parameters.CalendarPermissions);

            string[] warnings = admMailParameters.GetWarnings();

            return new ExchangeCalendarPermissionsParameter(calendarPermissions, warnings);
        }

        /// <summary>
        /// Gets Full Access permissions of Exchange mail parameters.
        /// </summary>
        /// <param name="parametersKey">Parameters key (could be <see langword="null" />).</param>
        /// <param name="includeInheritedPermissions">Whether to include inherited permissions</param>
        /// <param name="loadAutoMapping">Whether to load additional information regarding automapping.</param>
        /// <returns>
        /// A <see cref="ExchangeFullAccessPermissions" /> object containing full access permissions.
        /// </returns>
        public async Task<ExchangeFullAccessPermissionsParameter> GetFullAccessPermissionsAsync(string parametersKey, bool includeInheritedPermissions, bool loadAutoMapping)
        {
            // The steps run in order: load parameters, get the rights interface, build one builder
            // per trustee, optionally add auto-mapping data, then turn builders into result items.
            IAdmExchangeMailParameters parameters = await GetMailParametersAsync(parametersKey, false);
            // Throws WebApiException for parameters that are neither a mailbox nor a resource
            // mailbox.
            IAdmExchangeMailboxRights2 rights = GetAdmExchangeMailboxRights2(parameters);

            ExchangeFullAccessItemBuilder[] fullAccessItemBuilders = CreateFullAccessItemBuilders(rights, includeInheritedPermissions);

            // When auto-mapping is not loaded, each builder keeps a null AutoMapping, which
            // CreateFullAccessItems turns into a null auto-mapping flag.
            if (loadAutoMapping)
            {
                await SetAutoMappingParameters(rights, fullAccessItemBuilders);
            }

            ExchangeFullAccessItem[] fullAccessItems = CreateFullAccessItems(fullAccessItemBuilders);

            string[] warnings = parameters.GetWarnings();

            return new ExchangeFullAccessPermissionsParameter(new ExchangeFullAccessPermissions(fullAccessItems, includeInheritedPermissions), warnings);
        }

        /// <summary>
        /// Gets a collection of the mobile devices.
        /// </summary>
        /// <param name="parametersKey">The parameters key.</param>
        /// <returns>
        /// The collection of the device.
        /// </returns>
        /// <exception cref="Common.Utils.Http.WebApiException">
        /// Unexpected exchange mail parameters type
        /// or
        /// Server does not support the mailbox active sync feature
        /// </exception>
        public async Task<ExchangeMailboxMobileDevice[]> GetMobileDevicesAsync(string parametersKey)
        {
            // Only mailbox parameters can list mobile devices; every other type reaches the throw
            // at the end of the method.
            IAdmExchangeMailParameters admMailParameters = await GetMailParametersAsync(parametersKey, false);

            if (admMailParameters.ParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX)
            {
                var mailboxParameters = (IAdmExchangeMailboxParameters)admMailParameters;
                var mailBoxFeatureCollection = mailboxParameters.MailboxFeatures;

                // Looks up the ActiveSync feature from the mailbox feature collection; the cast
                // below needs its second interface version to reach MobileDevices.
                var mailFeature =
                    mailBoxFeatureCollection.GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM
                        .ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTSYNC);
                IAdmExchangeMailboxActiveSyncFeature2 mailboxActiveSyncFeature = null;
                // A failed cast means the service cannot expose mobile devices, and it is reported
                // with a localized resource message instead of a raw cast error.
                try
                {
                    mailboxActiveSyncFeature = (IAdmExchangeMailboxActiveSyncFeature2)mailFeature;
                }
                catch (Exception)
                {
                    throw new WebApiException(Adaxes.Adsi.Resources.Strings.AdaxesServiceNotSupportFeature);
                }

                return this.mailParametersConverter.ConvertFromMobileDevicesAdmParameters(mailboxActiveSyncFeature.MobileDevices);
            }
            throw new WebApiException("Unexpected exchange mail parameters type");
        }
        #endregion

        #region Private methods

        /// <summary>
        /// With a non-empty key found in the cache, the cached object is returned at once with no
        /// directory call; clearCache then also removes that entry, so the next call with the same
        /// key reloads.
        /// </summary>
        private Task<IAdmExchangeMailParameters> GetMailParametersAsync(string parametersKey, bool clearCache)
        {
            IAdmExchangeMailParameters admMailParameters;
            IAdmExchangeMailParametersOps2 admExchangeMailParametersOps2;

            // Null and empty keys both skip the cache lookup, and a key not found in the cache
            // falls through to a fresh load.
            bool isParametrKey = !string.IsNullOrEmpty(parametersKey);
            if (isParametrKey && mailParametersCache.TryGetValue(parametersKey, out admMailParameters))
            {
                if (clearCache)
                    mailParametersCache.Remove(parametersKey);
                return Task.FromResult(admMailParameters);
            }
            // This cast is not guarded, so an object that cannot provide mail parameters throws
            // here, outside the normalized error handling.
            IAdmExchangeMailParametersOps admExchangeMailParametersOps =
                (IAdmExchangeMailParametersOps)AdmTopWrapper.GetWrappedObject();
            // The newer interface is used when the cast and ping both succeed; any exception
            // leaves it null and selects the older call below.
            try
            {
                admExchangeMailParametersOps2 = (IAdmExchangeMailParametersOps2)admExchangeMailParametersOps;
                admExchangeMailParametersOps2.PingIAdmExchangeMailParametersOps2();
            }
            catch (Exception)
            {
                admExchangeMailParametersOps2 = null;
            }
            if (admExchangeMailParametersOps2 != null)
            {
                Func<ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM, IAdmExchangeMailParameters> getMailParameters2 =
                    admExchangeMailParametersOps2.GetMailParameters;
                // Calls the newer GetMailParameters with the default flag on another thread
                // through the delegate's Begin/End methods.
                Task<IAdmExchangeMailParameters> task2 =
                    Task<IAdmExchangeMailParameters>.Factory.FromAsync(
                        getMailParameters2.BeginInvoke, getMailParameters2.EndInvoke,
                        ADM_GET_EXCHANGE_PARAMS_FLAGS_ENUM.ADM_GET_EXCHANGE_PARAMS_FLAG_DEFAULT, null);
                return ExecuteGetMailParameters(task2);
            }

            // Fallback for objects that support only the older interface, which takes no flags.
            Func<IAdmExchangeMailParameters> getMailParameters =
                admExchangeMailParametersOps.GetMailParameters;
            Task<IAdmExchangeMailParameters> task =
                Task<IAdmExchangeMailParameters>.Factory.FromAsync(
                    getMailParameters.BeginInvoke, getMailParameters.EndInvoke, null);
            return ExecuteGetMailParameters(task);
        }

        /// <summary>
        /// Awaits the load with tracing around it, so both branches of GetMailParametersAsync share
        /// the same logging and error conversion.
        /// </summary>
        private async Task<IAdmExchangeMailParameters> ExecuteGetMailParameters(Task<IAdmExchangeMailParameters> task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            logger.Trace("Enter {0}", "ExchangeRecipientOps.ExecuteGetMailParameters");
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            try
            {
                var result = await task.ConfigureAwait(false);
                logger.Trace("Exit {0}", "ExchangeRecipientOps.ExecuteGetMailParameters");
                return result;
            }
            catch (DirectoryComException ex)
            {
                logger.Trace("Exit {0}. Exception {1}", "ExchangeRecipientOps.ExecuteGetMailParameters", ex.Message);
                // Only DirectoryComException is traced and converted through NormalizeException;
                // other exceptions propagate unchanged and without the exit trace.
                throw this.adsiConvert.NormalizeException(ex);
            }

        }
        /// <summary>
        /// Delegates to the converter; callers set ParametersKey and the linked master account on
        /// the result afterwards.
        /// </summary>
        private ExchangeMailParameters ConvertToMailParameters(IAdmExchangeMailParameters admMailParameters)
        {
            return mailParametersConverter.ConvertFromAdmParameters(admMailParameters);
        }

        /// <summary>
        /// Applies the changes in modifications to the interop parameters object through the
        /// converter.
        /// </summary>
        private void ModifyAdmMailParameters(IAdmExchangeMailParameters admMailParameters, ExchangeMailParameters modifications)
        {
            mailParametersConverter.ModifyAdmMailParameters(admMailParameters, modifications);
        }

        /// <summary>
        /// Mailbox and resource mailbox parameters expose MailboxRights through different
        /// interfaces, so the parameters type picks the cast.
        /// </summary>
        private IAdmExchangeMailboxRights2 GetAdmExchangeMailboxRights2(IAdmExchangeMailParameters admExchangeMailParameters)
        {
            IAdmExchangeMailboxRights rights = null;
            switch (admExchangeMailParameters.ParametersType)
            {
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
                    rights = ((IAdmExchangeMailboxParameters)admExchangeMailParameters).MailboxRights;
                    break;
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEBOX:
                    rights = ((IAdmExchangeResourceMailboxParameters)admExchangeMailParameters).MailboxRights;
                    break;
                default:
                    {
                        throw new WebApiException("Unexpected exchange mail parameters type");
                    }
            }
            // Casting to the second rights interface is not guarded and throws when that version
            // is not supported.
            return (IAdmExchangeMailboxRights2)rights;
        }

        /// <summary>
        /// Builds one builder for each Full Access trustee, skipping well-known security
        /// principals, and keeps the order returned by the rights object.
        /// </summary>
        private ExchangeFullAccessItemBuilder[] CreateFullAccessItemBuilders(
            IAdmExchangeMailboxRights2 mailboxRights2, bool includeInheritedPermissions)
        {
            // includeInheritedPermissions is passed through, so inherited grants appear in the
            // list only when requested.
            IAdmObjectReference[] trustess = mailboxRights2.GetTrusteesGrantedRights(
                ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_FULLACCESS, includeInheritedPermissions);

            // Sized to the trustee count because at most that many builders are added; skipped
            // principals leave it shorter.
            var result = new List<ExchangeFullAccessItemBuilder>(trustess.Length);

            for (int i = 0; i < trustess.Length; i++)
            {
                IAdmObjectReference reference = trustess[i];

                // For example, three trustees of which one has a well-known SID give an array of
                // two builders.
                if (IsWellKnownSecurityPrincipal(reference))
                {
                    continue;
                }

                result.Add(new ExchangeFullAccessItemBuilder(reference, adsiConvert.ToDirectoryObjectReference(reference)));
            }

            return result.ToArray();
        }

        private bool IsWellKnownSecurityPrincipal(IAdmObjectReference reference)
        {
            // A reference with a null or empty SID cannot be checked and is treated as not
            // well-known, so it is kept.
            if (!String.IsNullOrEmpty(reference.ObjectSid))
            {
                Sid sid = new Sid(reference.ObjectSid);
                if (WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills auto-mapping data into each builder, relying on the returned states lining up with
        /// the references by index.
        /// </summary>
        private async Task SetAutoMappingParameters(IAdmExchangeMailboxRights2 mailboxRights2, ExchangeFullAccessItemBuilder[] fullAccessItemBuilders)
        {
            var sourceCount = fullAccessItemBuilders.Length;
            IAdmObjectReference[] objectReferences = new IAdmObjectReference[sourceCount];

            for (int i = 0; i < sourceCount; i++)
            {
                objectReferences[i] = fullAccessItemBuilders[i].AdmObjectReference;
            }

            // One batch call returns states in the same order as the references passed; builders
            // at indexes 0, 1 and 2 receive autoMappings[0], [1] and [2].
            var autoMappings = mailboxRights2.GetAutoMappingsFor(objectReferences);
            for (int i = 0; i < sourceCount; i++)
            {
                fullAccessItemBuilders[i].AutoMapping = autoMappings[i];
                // The reason is awaited once per builder in turn, so the lookups run one after
                // another rather than in parallel.
                fullAccessItemBuilders[i].AutoMappingCannotEnabledReason = await autoMappingUtils.GetAutoMappingCannotEnabledReason(fullAccessItemBuilders[i].DirectoryObjectReference);
            }
        }

        /// <summary>
        /// Turns each builder into an immutable result item, keeping the same order and count.
        /// </summary>
        private ExchangeFullAccessItem[] CreateFullAccessItems(ExchangeFullAccessItemBuilder[] fullAccessItemBuilders)
        {
            var sourceCount = fullAccessItemBuilders.Length;
            ExchangeFullAccessItem[] result = new ExchangeFullAccessItem[sourceCount];

            for (int i = 0; i < sourceCount; i++)
            {
                ExchangeFullAccessItemBuilder itemBuilder = fullAccessItemBuilders[i];

                bool? automapping = null;
                // A null state stays null; CONNECTONLINE gives true and any other state gives
                // false.
                if (itemBuilder.AutoMapping != null)
                {
                    automapping = itemBuilder.AutoMapping ==
                                  ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM.ADM_EXCHANGE_AUTOMAPINGSTATE_CONNECTONLINE;
                }

                result[i] = new ExchangeFullAccessItem(itemBuilder.DirectoryObjectReference, automapping, itemBuilder.AutoMappingCannotEnabledReason);
            }
            return result;
        }

        /// <summary>
        /// Fills LinkedMasterAccount for linked mailboxes from the msExchMasterAccountSid
        /// attribute, resolving the SID to full object details when possible.
        /// </summary>
        private async Task SetLinkedMasterAccount(ExchangeMailParameters exchangeMailParameters)
        {
            // The class name comparison ignores case, so "adm-linkedmailbox" also matches.
            if (!StringComparer.OrdinalIgnoreCase.Equals(AdmTopWrapper.Class, "adm-LinkedMailbox"))
            {
                return;
            }

            // Only msExchMasterAccountSid is requested, which keeps the directory read to the
            // single attribute needed here.
            CreateDirectoryObjectParameters createDirectoryObjectParameters =
                    new CreateDirectoryObjectParameters(new [] { "msExchMasterAccountSid"});
            DirectoryObject directoryObject = await this.AdmTopWrapper.ToDirectoryObjectAsync(createDirectoryObjectParameters);

            string masterAccount;
            if (directoryObject.Properties.TryGetFirstValue("msExchMasterAccountSid", out masterAccount))
            {
                // A missing or empty SID leaves LinkedMasterAccount unset.
                if (String.IsNullOrEmpty(masterAccount))
                {
                    return;
                }

                // This cast requires the converter to have produced mailbox parameters for a
                // linked mailbox; any other type throws InvalidCastException.
                ExchangeMailboxParameters exchangeMailboxParameters = (ExchangeMailboxParameters) exchangeMailParameters;
                
                Sid masterAccountSid = new Sid(masterAccount);
                DirectoryObjectKey key = new SidDirectoryObjectKey(masterAccountSid);

                IAdmTopWrapper admObject;
                try
                {
                    // Looks up the master account by SID, which can fail when the account cannot
                    // be found in the directory.
                    admObject = await this.admObjectProvider.GetObjectAsync(key);
                }
                catch (DirectoryObjectNotFoundException)
                {
                    // An unresolved account still gets a reference, but one carrying only the SID
                    // key and no object details.
                    exchangeMailboxParameters.LinkedMasterAccount = new ConcreteDirectoryObjectReference(key);
                    return;
                }

                // Loads the default property set of the master account to fill type, DN, GUID and
                // display name in the reference.
                DirectoryObject masterAccountDirectoryObject = await admObject.ToDirectoryObjectAsync(new CreateDirectoryObjectParameters());
                DirectoryObjectReferenceReferencedObjectInfo objectInfo = 
                    new DirectoryObjectReferenceReferencedObjectInfo(masterAccountDirectoryObject.ObjectType, 
                                                            masterAccountDirectoryObject.DN, 
                                                            masterAccountDirectoryObject.Guid,
                                                            masterAccountSid, 
                                                            masterAccountDirectoryObject.DisplayName);
                // The SID from the attribute is reused as the reference key, so resolved and
                // unresolved cases are keyed the same way.
                exchangeMailboxParameters.LinkedMasterAccount = new ConcreteDirectoryObjectReference(key, objectInfo);
            }
        }
        #endregion

        #region Private nested classes

        /// <summary>
        /// Adapts the MailEnable call to the Begin/End pair expected by TaskFactory.FromAsync.
        /// </summary>
        private class MailDisableExecutor
        {
            /// <summary>
            /// Bound once in the constructor to MailEnable on the wrapped object; its four string
            /// arguments are alias, mail address, address type and administrative group path.
            /// </summary>
            Action<string, string, string, string> mailDisableDelegate;
            public MailDisableExecutor(IAdmExchangeMailOps exchangeMailOps)
            {
                mailDisableDelegate = exchangeMailOps.MailEnable;
            }
            /// <summary>
            /// Unpacks the parameters object into the four delegate arguments and starts the call
            /// asynchronously.
            /// </summary>
            public IAsyncResult BeginMailEnable(ExchangeMailEnableParameters parameters, AsyncCallback callback, object state)
            {
                return mailDisableDelegate.BeginInvoke(parameters.Alias, parameters.MailAddress, parameters.MailAddressType, parameters.AdministrativeGroupPath, callback, state);
            }
            /// <summary>
            /// Completes the call and rethrows any exception raised by MailEnable, which faults the
            /// task built by FromAsync.
            /// </summary>
            public void EndMailEnbale(IAsyncResult asyncResult)
            {
                mailDisableDelegate.EndInvoke(asyncResult);
            }
        }

        /// <summary>
        /// Mutable holder that carries one trustee through the Full Access pipeline, from reference
        /// conversion to optional auto-mapping data to the final result item.
        /// </summary>
        private class ExchangeFullAccessItemBuilder
        {
            private DirectoryObjectKey key;
            private IAdmObjectReference admObjectReference;
            private DirectoryObjectReference directoryObjectReference;
            private ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM? autoMapping;
            private ExchangeAutoMappingCannotEnabledReason autoMappingCannotEnabledReason;

            /// <summary>
            /// Sets only the key and leaves both references null, so such a builder carries no
            /// interop reference.
            /// </summary>
            public ExchangeFullAccessItemBuilder(DirectoryObjectKey key)
            {
                this.key = key;
                this.admObjectReference = null;
                this.directoryObjectReference = null;
            }

            /// <summary>
            /// Sets both references and leaves the key null; this is the form
            /// CreateFullAccessItemBuilders creates.
            /// </summary>
            public ExchangeFullAccessItemBuilder(IAdmObjectReference admObjectReference, DirectoryObjectReference directoryObjectReference)
            {
                this.admObjectReference = admObjectReference;
                this.directoryObjectReference = directoryObjectReference;
                this.key = null;
            }

            public DirectoryObjectKey Key { get { return this.key; } }
            public IAdmObjectReference AdmObjectReference { get { return this.admObjectReference; } }
            public DirectoryObjectReference DirectoryObjectReference { get { return this.directoryObjectReference; } }
            /// <summary>
            /// Nullable so that "not loaded" can be told apart from an actual auto-mapping state.
            /// </summary>
            public ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM? AutoMapping { get { return this.autoMapping; } set { this.autoMapping = value; } }
            public ExchangeAutoMappingCannotEnabledReason AutoMappingCannotEnabledReason
            {
                get { return this.autoMappingCannotEnabledReason; }
                set { this.autoMappingCannotEnabledReason = value; }
            }
        }
        #endregion
    }
}
