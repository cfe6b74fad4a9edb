/*
 * Maps the virtual adm-O365Account* properties of a directory object onto its Office 365 account,
 * reading and writing them through an O365AccountInfoProvider built from the object's associated
 * tenant. Reads take two steps. PrepareRead removes the virtual names from the request, records
 * which were asked for in a ReadPropertiesState and adds the ordinary attributes needed to find
 * the account; ReadProperties then fetches the account and puts the results into the object's
 * property list. Writes follow the same pattern: PrepareWrite moves the virtual values into a
 * saved property list, and WriteProperties sends them to the cloud. When the update changed
 * something and an on-premise Exchange organization applies, WriteProperties then enables or
 * disables a remote mailbox according to the Exchange licenses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class O365AccountPropertiesHandler : CustomPropertyHandler
	{
	    private IO365ApiFactory apiFactory;

		/// <summary>
		/// Uses the shared factory; the other constructor lets a different IO365ApiFactory be
		/// supplied for creating the API clients.
		/// </summary>
		public O365AccountPropertiesHandler()
		    : this(O365ApiFactory.Instance)
		{ }

	    public O365AccountPropertiesHandler(IO365ApiFactory apiFactory)
	    {
	        this.apiFactory = apiFactory;
	    }

	    /// <summary>
	    /// Must run before ReadProperties on the same context. The virtual names are removed so the
	    /// normal read does not look them up as directory attributes, and the flags saved here are
	    /// what ReadProperties later loads to decide what to fill in. When none of the four names
	    /// is requested, nothing is saved and ReadProperties returns without work.
	    /// </summary>
	    public override void PrepareRead(ReadPropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
            
			var isLocationRequested = false;
			var areLicensesRequested = false;
		    var isBlockedRequested = false;
		    var isLastDirSyncTimeRequested = false;

		    // Each virtual name found is removed and remembered; all other requested names stay
		    // for the normal read.
		    if (context.ExplicitlyRequestedProperties.ContainsKey("adm-O365AccountLocation"))
			{
				isLocationRequested = true;
				context.ExplicitlyRequestedProperties.Remove("adm-O365AccountLocation");
			}

			if (context.ExplicitlyRequestedProperties.ContainsKey("adm-O365AccountLicenses"))
			{
				areLicensesRequested = true;
				context.ExplicitlyRequestedProperties.Remove("adm-O365AccountLicenses");
			}

		    if (context.ExplicitlyRequestedProperties.ContainsKey("adm-O365AccountBlocked"))
		    {
		        isBlockedRequested = true;
		        context.ExplicitlyRequestedProperties.Remove("adm-O365AccountBlocked");
		    }

		    if (context.ExplicitlyRequestedProperties.ContainsKey("adm-O365AccountLastDirSyncTime"))
		    {
		        isLastDirSyncTimeRequested = true;
		        context.ExplicitlyRequestedProperties.Remove("adm-O365AccountLastDirSyncTime");
		    }

            if (isLocationRequested || areLicensesRequested || isBlockedRequested || isLastDirSyncTimeRequested)
			{
				var stateHolder = new ReadPropertiesState(isLocationFetched: isLocationRequested,
                    areLicensesFetched: areLicensesRequested,
                    isBlockedFetched: isBlockedRequested,
                    isLastDirSyncTimeRequested: isLastDirSyncTimeRequested);

				context.SaveCustomPropertyHandlerState(this, stateHolder);
                
				// These are the values ReadPropertiesTargetObjectPropertyAccessor reads from the
				// search results to find the account: the object id from the extending object, and
				// mail, proxy addresses, UPN and sAMAccountName from the target object.
				context.ExtendingObjectRequestedProperties["adm-O365ObjectId"] = "adm-O365ObjectId";
				context.TargetObjectRequestedProperties["mail"] = "mail";
				context.TargetObjectRequestedProperties["proxyAddresses"] = "proxyAddresses";
				context.TargetObjectRequestedProperties["userPrincipalName"] = "userPrincipalName";
				context.TargetObjectRequestedProperties["sAMAccountName"] = "sAMAccountName";
			}
		}

		/// <summary>
		/// Returns quietly, leaving the requested properties unset, when no state was saved, no
		/// tenant is associated with the object, the tenant has no credential or no account is
		/// found; unlike the write path, none of these is an error.
		/// </summary>
		public override void ReadProperties(ReadPropertiesContext context)
        {
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			var stateHolder = (ReadPropertiesState)context.LoadCustomPropertyHandlerState(this);
			if (stateHolder == null)
			{
				return;
			}

            if (!(stateHolder.IsLocationFetched || stateHolder.AreLicensesFetched ||
                stateHolder.IsBlockedFetched || stateHolder.IsLastDirSyncTimeRequested))
            {
				return;
            }

			var tenant = O365TenantManager.Instance.GetAssociatedTenant(context.TargetObject);
			if (tenant == null)
			{
				return;
			}

			if (tenant.Credential == null)
			{
				return;
			}

			// Because context is a ReadPropertiesContext here, Create returns the
			// search-result-based accessor.
			var adapter = Create(context);
		    var provider = new O365AccountInfoProvider(apiFactory, tenant);
            var info = provider.GetO365Account(adapter);
			if (info == null)
			{
				return;
			}

		    // The object id is stored whenever an account is found, even though it was not among
		    // the virtual names requested.
		    var objectIdPropEntry = new AdsPropertyEntry("adm-O365ObjectId", ADSTYPEENUM.ADSTYPE_OCTET_STRING, default(ADS_PROPERTY_OPERATION_ENUM), new object[] { info.ObjectId.ToByteArray() });
            context.TargetObject.PropertyList.SetEntryWithoutCloning(objectIdPropEntry);

            // The location is upper-cased, so "us" is returned as "US"; a null or empty location
            // leaves the property unset.
            if (stateHolder.IsLocationFetched && !string.IsNullOrEmpty(info.Location))
			{
				var usageLocationPropEntry = new AdsPropertyEntry("adm-O365AccountLocation", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, default(ADS_PROPERTY_OPERATION_ENUM), new object[] { info.Location.ToUpperInvariant() });
				context.TargetObject.PropertyList.SetEntryWithoutCloning(usageLocationPropEntry);
			}

			// Only licenses whose SKU part number matches an enabled tenant SKU, compared
			// case-insensitively, are returned, each encoded into one string by
			// BuildValueForLicense and skipped if that string is empty. If the account has
			// licenses but none pass, the property is still set with no values; if it has no
			// licenses, it is left unset.
			if (stateHolder.AreLicensesFetched && info.Licenses.Count != 0)
			{
				var enabledSkus = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				foreach (var s in tenant.Skus)
				{
					if (s.Enabled)
					{
						enabledSkus.Add(s.SkuPartNumber);
					}
				}

				var licensesStrings = new List<object>(info.Licenses.Count);

				for (var i = 0; i < info.Licenses.Count; ++i)
				{
					var license = info.Licenses[i];
					if (enabledSkus.Contains(license.SkuPartNumber))
					{
						var licenseString = AdmO365AccountPersistHelper.BuildValueForLicense(license.SkuPartNumber, license.Services);
						if (!string.IsNullOrEmpty(licenseString))
						{
							licensesStrings.Add(licenseString);
						}
					}
				}

				var licensesPropEntry = new AdsPropertyEntry("adm-O365AccountLicenses", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, default(ADS_PROPERTY_OPERATION_ENUM), licensesStrings.ToArray());
				context.TargetObject.PropertyList.SetEntryWithoutCloning(licensesPropEntry);
			}

		    // Blocked is written whenever it was requested, including a false value.
		    if (stateHolder.IsBlockedFetched)
		    {
		        var blockedPropEntry = new AdsPropertyEntry("adm-O365AccountBlocked", ADSTYPEENUM.ADSTYPE_BOOLEAN, default(ADS_PROPERTY_OPERATION_ENUM), new object[] { info.Blocked });
		        context.TargetObject.PropertyList.SetEntryWithoutCloning(blockedPropEntry);
		    }

            if (stateHolder.IsLastDirSyncTimeRequested)
            {
                // No value is set when the account has no last sync time.
                if (info.LastDirSyncTime.HasValue)
                {
                    var lastDirSyncTimePropEntry = new AdsPropertyEntry("adm-O365AccountLastDirSyncTime", ADSTYPEENUM.ADSTYPE_UTC_TIME, default(ADS_PROPERTY_OPERATION_ENUM), new object[] { info.LastDirSyncTime.Value });
                    context.TargetObject.PropertyList.SetEntryWithoutCloning(lastDirSyncTimePropEntry);
                }
            }
        }

		/// <summary>
		/// Takes the virtual values out of PropertiesToWrite so the ordinary write does not try to
		/// store them, and saves them in an AdmSerializablePropertyList for WriteProperties to load
		/// from the same context.
		/// </summary>
		public override void PrepareWrite(WritePropertiesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
            
			AdsPropertyEntry usageLocationPropEntry = null;
			if (context.PropertiesToWrite.ContainsKey("adm-O365AccountLocation"))
			{
				usageLocationPropEntry = context.PropertiesToWrite["adm-O365AccountLocation"].ToPropertyEntry();
				context.PropertiesToWrite.Remove("adm-O365AccountLocation");
			}

		    AdsPropertyEntry isBlockedPropEntry = null;
		    if (context.PropertiesToWrite.ContainsKey("adm-O365AccountBlocked"))
		    {
		        isBlockedPropEntry = context.PropertiesToWrite["adm-O365AccountBlocked"].ToPropertyEntry();
		        context.PropertiesToWrite.Remove("adm-O365AccountBlocked");
		    }

		    AdsPropertyEntry initialPasswordPropEntry = null;
            if (context.PropertiesToWrite.ContainsKey("adm-O365AccountInitialPassword"))
            {
                initialPasswordPropEntry = context.PropertiesToWrite["adm-O365AccountInitialPassword"].ToPropertyEntry();
                context.PropertiesToWrite.Remove("adm-O365AccountInitialPassword");
            }

			AdsPropertyEntry licensesPropEntry = null;
			if (context.PropertiesToWrite.ContainsKey("adm-O365AccountLicenses"))
			{
				licensesPropEntry = context.PropertiesToWrite["adm-O365AccountLicenses"].ToPropertyEntry();
				context.PropertiesToWrite.Remove("adm-O365AccountLicenses");
			}

            // State is saved only when location, blocked or licenses is being written; the initial
            // password is added to the list only inside this block.
            if (usageLocationPropEntry != null || isBlockedPropEntry != null || licensesPropEntry != null)
            {
                var propertyList = new AdmSerializablePropertyList();

                if (usageLocationPropEntry != null)
                {
                    propertyList.PutPropertyItem(usageLocationPropEntry);
                }
                if (isBlockedPropEntry != null)
                {
                    propertyList.PutPropertyItem(isBlockedPropEntry);
                }
                if (licensesPropEntry != null)
                {
                    propertyList.PutPropertyItem(licensesPropEntry);
                }
                if (initialPasswordPropEntry != null)
                {
                    propertyList.PutPropertyItem(initialPasswordPropEntry);
                }

                context.SaveCustomPropertyHandlerState(this, propertyList);
            }

            // This property is read-only, so any attempt to write it throws; the check runs after
            // the other values have already been taken out and saved.
            if (context.PropertiesToWrite.ContainsKey("adm-O365AccountLastDirSyncTime"))
            {
                throw new ReadOnlyPropertyExceptionBuilder("adm-O365AccountLastDirSyncTime").CreateException();
            }
        }

		/// <summary>
		/// While the object is being created, a failure to update the cloud account is raised as a
		/// warning event on the object, so the creation itself still succeeds; for an existing
		/// object the exception propagates.
		/// </summary>
		public override void WriteProperties(WritePropertiesContext context)
        {
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			var propertyList = (AdmSerializablePropertyList)context.LoadCustomPropertyHandlerState(this);
			if (propertyList == null)
			{
				return;
			}

            try
            {
                WriteProperties(context, propertyList);
            }
            catch (Exception exc)
            {
                if (context.IsObjectBeingCreated)
                {
                    var logEntry = new AdmExecutionLogEntry(ExceptionHelper.ExtractHResultFromException(exc),
                        Daldalio.Adaxes.MessageType.Warning,
                        exc.Message,
                        null);
                    context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                }
                else
                {
                    throw;
                }
            }
        }

		/// <summary>
		/// Chooses where account-identifying values come from: on a read, from the search results
		/// filled with the attributes PrepareRead added; in any other context, from the target
		/// object itself.
		/// </summary>
		public static AssociatedObjectPropertyAccessor Create(PropertiesOperationContextBase context)
		{
			var readPropertiesCtx = context as ReadPropertiesContext;
			if (readPropertiesCtx != null)
			{
				return new ReadPropertiesTargetObjectPropertyAccessor(readPropertiesCtx);
			}

			return new AdmObjectPropertyAccessor(context.TargetObject);
		}

        /// <summary>
        /// Unlike the read path, a missing tenant or tenant credential is an error here, raised as
        /// DirectoryComException.
        /// </summary>
        private void WriteProperties(WritePropertiesContext context, AdmSerializablePropertyList propertyList)
        {
            var tenant = O365TenantManager.Instance.GetAssociatedTenant(context.TargetObject);
            if (tenant == null)
            {
                throw new DirectoryComException(Office365Strings.ErrorNoTenantAssociatedWithUser, ComHresult.FromWin32(8245));
            }

            if (tenant.Credential == null)
            {
                throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorNoCredentialsForAssociatedTenantTemplate, tenant.Name), ComHresult.FromWin32(8245));
            }

            // The candidate licenses are the tenant's enabled SKUs, each with all of its services;
            // AdmO365AccountProperties is built over this list before the saved values are loaded
            // into it.
            var licenses = new List<AdmO365License>(tenant.Skus.Count);

            foreach (var s in tenant.Skus)
            {
                if (s.Enabled)
                {
                    // Each service of an enabled SKU gets its own AdmO365ServiceAssignment, in the
                    // SKU's order.
                    var skuServices = new AdmO365ServiceAssignment[s.Services.Count];
                    for (var i = 0; i < s.Services.Count; ++i)
                    {
                        skuServices[i] = new AdmO365ServiceAssignment(s.Services[i]);
                    }

                    licenses.Add(new AdmO365License(s.ToAdmSkuInfo(), skuServices));
                }
            }
            
            var props = new AdmO365AccountProperties(licenses);
            props.LoadFromPropertyList(propertyList);

            // When no initial password was written, a password from a unicodePwd change in the
            // same operation is used instead, if present.
            if (string.IsNullOrEmpty(props.InitialPassword))
            {
                if (context.OriginalPropertiesToWrite.ContainsKey("unicodePwd"))
                {
                    var unicodePwdModification = context.OriginalPropertiesToWrite["unicodePwd"];
                    props.InitialPassword = ExtractPasswordFromModification(unicodePwdModification);
                }
            }
            
            var provider = new O365AccountInfoProvider(apiFactory, tenant);
            var adapter = Create(context);

            bool wasAnythingChanged;

            // The provider's log entries are raised on the object in the finally block, so they
            // are reported even when the update throws.
            try
            {
                provider.UpdateO365Account(props, adapter, out wasAnythingChanged);
            }
            finally
            {
                foreach (var logEntry in provider.ExecutionLogEntries)
                {
                    context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                }
            }

            // Remote mailboxes are checked only when the object belongs to an on-premise Exchange
            // organization and the update changed something.
            OnPremiseExchangeOrganization exchangeOrg;
            if (ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries.TryGetOnPremiseOrganization(context.TargetObject, out exchangeOrg) && wasAnythingChanged)
            {
                CheckRemoteMailbox(context.TargetObject, props.Licenses, exchangeOrg, tenant);
            }

            // Only an AdmPerson has its recipient info reset, and only after a change.
            if (wasAnythingChanged)
            {
                var person = context.TargetObject as AdmPerson;
                if (person != null)
                {
                    person.ResetRecipientInfo();
                }
            }
        }

        /// <summary>
        /// Uses the first value of the modification: a byte array is converted with
        /// ConvertPasswordFromUnicodePwd, a string is returned as is, and no values or any other
        /// type gives null.
        /// </summary>
        private static string ExtractPasswordFromModification(PropertyModification unicodePwdModification)
        {
            if (unicodePwdModification.Values.Count == 0)
            {
                return null;
            }

            var unicodePwdBytes = unicodePwdModification.Values[0] as byte[];
            if (unicodePwdBytes != null)
            {
                return AdsiConvert.ConvertPasswordFromUnicodePwd(unicodePwdBytes);
            }

            return unicodePwdModification.Values[0] as string;
        }
        
        /// <summary>
        /// A license counts only when its assignment modification is enabled and its SKU, found in
        /// the tenant by exact part number, has an enabled Exchange service. One assigned such
        /// license sets hasExchangeLicense, clears hasNoExchangeLicense and ends the loop, so at
        /// most one flag is true afterwards. For example, an unassigned Exchange SKU followed by an
        /// assigned one leads to the enable path, while only unassigned ones lead to the disable
        /// path.
        /// </summary>
        private static void CheckRemoteMailbox(AdmObject admObject, IAdmO365License[] licenses, OnPremiseExchangeOrganization exchangeOrganization, O365Tenant tenant)
        {
            var hasExchangeLicense = false;
            var hasNoExchangeLicense = false;

            foreach (var license in licenses)
            {
                if (license.AssignedModificationEnabled)
                {
                    var sku = Enumerable.FirstOrDefault(tenant.Skus, x => x.SkuPartNumber == license.Sku.SkuPartNumber);

                    if (sku != null && sku.HasExchangeService(checkEnabledOnlyServices: true))
                    {
                        if (license.Assigned)
                        {
                            hasNoExchangeLicense = false;
                            hasExchangeLicense = true;
                            break;
                        }
                        else
                        {
                            hasNoExchangeLicense = true;
                        }
                    }
                }
            }

            // An explicit tenant DisableRemoteMailboxes value decides; when it is null, disabling
            // happens only if the Exchange organization has a hybrid configuration.
            if (hasNoExchangeLicense)
            {
                if (tenant.DisableRemoteMailboxes != null)
                {
                    if (!tenant.DisableRemoteMailboxes.Value)
                    {
                        return;
                    }
                }
                else if (!exchangeOrganization.HasHybridConfiguration)
                {
                    return;
                }

                // The mailbox operations run on a clone cast to IAdmExchangeRemoteMailboxOps; an
                // object that does not support them is left alone.
                var objectClone = (AdmObject)admObject.Clone();

                var ops = objectClone as IAdmExchangeRemoteMailboxOps;
                if (ops == null)
                {
                    return;
                }

                // Only an object whose recipient type details equal the RemoteUserMailbox constant
                // is disabled.
                var recipientTypeDetails = AdmExchangeHelper.GetRecipientTypeDetails(objectClone, false);
                const long RemoteUserMailbox = 2147483648L;
                if (recipientTypeDetails != RemoteUserMailbox)
                {
                    return;
                }

                // Failures are logged as errors and not thrown, so they do not fail the write.
                try
                {
                    ops.DisableRemoteMailbox();
                }
                catch (Exception exc)
                {
                    var msg = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorDisableRemoteMailboxTemplate, FormattedMessageUtils.BuildFullObjectNameFromDN(objectClone.ObjectInfo.DN));
                    Logger.Log(Daldalio.Adaxes.MessageType.Error, msg, exc);
                }
            }

            if (hasExchangeLicense)
            {
                // As in the disable path, an explicit tenant EnableRemoteMailboxes value decides,
                // and a null value falls back to the hybrid configuration check.
                if (tenant.EnableRemoteMailboxes != null)
                {
                    if (!tenant.EnableRemoteMailboxes.Value)
                    {
                        return;
                    }
                }
                else if (!exchangeOrganization.HasHybridConfiguration)
                {
                    return;
                }

                var objectClone = (AdmObject)admObject.Clone();

                var ops = objectClone as IAdmExchangeRemoteMailboxOps;
                if (ops == null)
                {
                    return;
                }

                // Nothing is done if the object already has a remote mailbox.
                if (ops.HasRemoteMailbox())
                {
                    return;
                }

                // Stays null when the tenant has no routing address template, and is passed to
                // EnableRemoteMailbox as null in that case.
                string remoteRoutingAddress = null;

                // The template is resolved against the clone's values, any warnings from that are
                // logged together as one message, and characters not valid in an SMTP address are
                // then removed from the result.
                if (!string.IsNullOrEmpty(tenant.RemoteMailboxesRemoteRoutingAddress))
                {
                    var valueRefsHelper = new ValueReferencesHelper(Office365Strings.WarningRemoteRoutingAddrValRefTemplate,
                        Office365Strings.WarningRemoteRoutingAddrValRefsTemplate,
                        Office365Strings.WarningRemoteRoutingAddrEmptyStrTemplate);

                    remoteRoutingAddress = valueRefsHelper.ResolveValueReference(tenant.RemoteMailboxesRemoteRoutingAddress, objectClone);

                    var warnings = valueRefsHelper.Warnings;
                    if (warnings.Length != 0)
                    {
                        var message = string.Format(CultureInfo.CurrentCulture, Office365Strings.WarningGenerateRemoteRoutingAddrTemplate, FormattedMessageUtils.BuildFullObjectNameFromDN(objectClone.ObjectInfo.DN), string.Join("\n", warnings));
                        Logger.Log(Daldalio.Adaxes.MessageType.Warning, message);
                    }

                    remoteRoutingAddress = ValidationHelper.RemoveInvalidCharsFromSmtpAddress(remoteRoutingAddress);
                }

                try
                {
                    ops.EnableRemoteMailbox(remoteRoutingAddress);
                }
                catch (Exception exc)
                {
                    var msg = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorEnableRemoteMailboxTemplate, FormattedMessageUtils.BuildFullObjectNameFromDN(objectClone.ObjectInfo.DN));
                    Logger.Log(Daldalio.Adaxes.MessageType.Error, msg, exc);
                }
            }
        }

        /// <summary>
        /// Immutable record of which of the four virtual properties PrepareRead took out of the
        /// request, handed to ReadProperties through the context's handler state.
        /// </summary>
        private class ReadPropertiesState
        {
            public ReadPropertiesState(bool isLocationFetched, bool areLicensesFetched, bool isBlockedFetched, bool isLastDirSyncTimeRequested)
            {
                this.isLocationFetched = isLocationFetched;
                this.areLicensesFetched = areLicensesFetched;
                this.isBlockedFetched = isBlockedFetched;
                this.isLastDirSyncTimeRequested = isLastDirSyncTimeRequested;
            }

            public bool IsLocationFetched { get { return isLocationFetched; } }
            public bool AreLicensesFetched { get { return areLicensesFetched; } }
            public bool IsBlockedFetched { get { return isBlockedFetched; } }
            public bool IsLastDirSyncTimeRequested { get { return isLastDirSyncTimeRequested; } }

            private bool isLocationFetched;
            private bool areLicensesFetched;
            private bool isBlockedFetched;
            private bool isLastDirSyncTimeRequested;
        }

        /// <summary>
        /// Reads identifying values from the search results of the current read instead of from the
        /// object, which is why PrepareRead adds those attributes to the request.
        /// </summary>
        private class ReadPropertiesTargetObjectPropertyAccessor : AdmObjectPropertyAccessor
        {
            private ReadPropertiesContext context;

            public ReadPropertiesTargetObjectPropertyAccessor(ReadPropertiesContext context)
                : base(context.TargetObject)
            {
                this.context = context;
            }

            /// <summary>
            /// Returns null when there is no extending-object result, no value, a value that is not
            /// a byte array, or a byte array the Guid constructor rejects, which it does unless the
            /// array is exactly 16 bytes long.
            /// </summary>
            public override Guid? GetO365ObjectId()
            {
                var searchResult = context.ExtendingObjectSearchResult;
                if (searchResult == null)
                {
                    return null;
                }

                if (!searchResult.Properties.Contains("adm-O365ObjectId"))
                {
                    return null;
                }

                var objectIdBytes = searchResult.Properties["adm-O365ObjectId"].Value as byte[];
                if (objectIdBytes == null)
                {
                    return null;
                }

                try
                {
                    return new Guid(objectIdBytes);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }

            /// <summary>
            /// Returns the raw values collection, or null when the attribute is absent.
            /// </summary>
            public override IList GetProxyAddresses()
            {
                var searchResult = context.TargetObjectSearchResult;
                if (searchResult.Properties.Contains("proxyAddresses"))
                {
                    return searchResult.Properties["proxyAddresses"].Values;
                }

                return null;
            }

            /// <summary>
            /// Mail uses a soft cast and gives null for a non-string value; the UPN and
            /// sAMAccountName getters below cast directly and would throw instead.
            /// </summary>
            public override string GetMail()
            {
                var searchResult = context.TargetObjectSearchResult;
                if (searchResult.Properties.Contains("mail"))
                {
                    return searchResult.Properties["mail"].Value as string;
                }

                return null;
            }

            public override string GetUserPrincipalName()
            {
                var searchResult = context.TargetObjectSearchResult;
                if (searchResult.Properties.Contains("userPrincipalName"))
                {
                    return (string)searchResult.Properties["userPrincipalName"].Value;
                }

                return null;
            }

            public override string GetSamAccountName()
            {
                var searchResult = context.TargetObjectSearchResult;
                if (searchResult.Properties.Contains("sAMAccountName"))
                {
                    return (string)searchResult.Properties["sAMAccountName"].Value;
                }

                return null;
            }
        }
    }
}
