/*
 * Links on-premises directory objects to Microsoft 365 user accounts, and creates, updates and
 * acts on those accounts through IM365Api. Account lookup tries the stamped cloud object id, then
 * a derived UPN, then the primary SMTP address. A UPN or email match is accepted only when the
 * account's immutable id points back to the directory object. The immutable id is the Base64 form
 * of the object's objectGuid bytes and is also written into the tenant's source anchor attribute.
 * Each API use opens its own IM365Api from CreateM365Api and disposes it, and directory reads go
 * through Connector.GetObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Ldap;


namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    internal class OnPremiseM365Operations : DirectoryConnectorM365Operations<OnPremiseDirectoryConnector>
    {
        public OnPremiseM365Operations(OnPremiseDirectoryConnector connector, IM365ApiFactory apiFactory,
            IMailerFactory mailerFactory)
            : base(connector, apiFactory, mailerFactory)
        {
        }


        /// <summary>
        /// Returns null when the tenant provider yields no tenant or no account is found. The
        /// stored object id is returned only when the object was last associated with this same
        /// tenant. With no stored tenant id, or a different one, a full account lookup runs
        /// instead.
        /// </summary>
        public override Guid? GetM365ObjectId(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider,
            DirectoryConnectorOperationContext context)
        {
            M365Tenant tenant = tenantProvider(false);
            if (tenant == null)
            {
                return null;
            }

            // Both attributes come from one read, and GetGuidValue gives null for an attribute
            // that holds no value, which the checks below rely on.
            AdmSearchResult searchResult = Connector.GetObject(objectPath, new string[]
            {
                AttributeNames.AdmO365ObjectId,
                AttributeNames.AdmO365LastKnownAssociatedTenantId
            }, false, context);

            Guid? lastKnownAssociatedTenantId = searchResult.GetGuidValue(AttributeNames.AdmO365LastKnownAssociatedTenantId);
            if (lastKnownAssociatedTenantId != null)
            {
                if (tenant.Id.Equals(lastKnownAssociatedTenantId.Value))
                {
                    return searchResult.GetGuidValue(AttributeNames.AdmO365ObjectId);
                }
            }

            M365AccountInfo accountInfo = GetAccountInfo(objectPath, tenant, context);
            if (accountInfo != null)
            {
                // The account's ObjectId is a string, and AzureADUtils.ToObjectGuid turns it into
                // the Guid this method returns.
                return AzureADUtils.ToObjectGuid(accountInfo.ObjectId);
            }

            return null;
        }


        /// <summary>
        /// GetO365ObjId throws when the user has no Microsoft 365 account, so in that case nothing
        /// is revoked and the error reaches the caller.
        /// </summary>
        public override void RevokeM365SignInSessions(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider,
            DirectoryConnectorOperationContext context)
        {
            M365Tenant tenant = tenantProvider(true);

            string objectId = GetO365ObjId(objectPath, tenant, context);

            //Invalidate M365 user's refresh tokens
            using (IM365Api api = this.CreateM365Api(tenant))
            {
                api.RevokeM365SignInSessions(objectId);
            }
        }


        /// <summary>
        /// As with RevokeM365SignInSessions, the cloud object id is resolved first, and a missing
        /// account aborts the call before any API request.
        /// </summary>
        public override void ResetM365Mfa(AdsPath objectPath, Func<bool, M365Tenant> tenantProvider,
            DirectoryConnectorOperationContext context)
        {
            M365Tenant tenant = tenantProvider(true);

            string objectId = GetO365ObjId(objectPath, tenant, context);

            using (IM365Api api = this.CreateM365Api(tenant))
            {
                api.ResetM365Mfa(objectId);
            }
        }


        /// <summary>
        /// Adds an immutable id to the base update only for accounts that have none yet. The id is
        /// derived from objectGuid and also saved into the source anchor attribute, so the cloud
        /// account and the directory object carry the same anchor value. Saving the anchor is best
        /// effort: its failures are logged, and the update still carries the immutable id.
        /// </summary>
        protected override UpdateM365UserAccountProperties CreateUpdateM365UserAccountProperties(AdsPath objectPath, 
            M365AccountInfo accountInfo, AdmM365AccountProperties properties,
            M365Tenant tenant, DirectoryConnectorOperationContext context)
        {
            UpdateM365UserAccountProperties updateProperties = base.CreateUpdateM365UserAccountProperties(
                objectPath, accountInfo, properties, tenant, context);

            if (string.IsNullOrEmpty(accountInfo.ImmutableId))
            {
                //need to update immutable id
                AdmSearchResult selfSR = Connector.GetObject(objectPath, new string[] { AttributeNames.ObjectGuid }, false, context);
                Guid objectGuid = selfSR.GetObjectGuid().Value;
                updateProperties.ImmutableId = ConvertToImmutableId(objectGuid);

                SaveImmutableIdInSourceAnchor(objectPath, updateProperties.ImmutableId, tenant, context);
            }

            return updateProperties;
        }


        /// <summary>
        /// Tries three lookups in order and stops at the first hit: the stamped object id, which is
        /// trusted without further checks, then the derived UPN, then the primary email. UPN and
        /// email hits must pass IsAssociatedWithObject and are then stamped on the object. Returns
        /// null when all three miss.
        /// </summary>
        protected override M365AccountInfo GetAccountInfoCore(AdsPath objectPath, M365Tenant tenant,
            DirectoryConnectorOperationContext context)
        {
            List<string> attributesList = new List<string>();
            attributesList.AddRange(new string[]
            {
                AttributeNames.ObjectGuid,
                AttributeNames.ObjectClass,
                AttributeNames.AdmO365ObjectId,
                AttributeNames.Mail,
                AttributeNames.ProxyAddresses,
                AttributeNames.UserPrincipalName,
                AttributeNames.SamAccountName,
                AttributeNames.DisplayName,
                AttributeNames.Name
            }
            );

            // The source anchor attribute is read in the same query so IsAssociatedWithObject can
            // compare it without another round trip. A name the schema does not know is tolerated
            // here and is simply left out.
            AttributeType sourceAnchorAttr = GetSourceAnchorType(tenant, true /*suppress not found exceptions*/);
            if (sourceAnchorAttr != null)
            {
                attributesList.Add(sourceAnchorAttr.Name);
            }

            AdmSearchResult searchResult = Connector.GetObject(objectPath, attributesList.ToArray(), false, context);

            using (IM365Api api = this.CreateM365Api(tenant))
            {
                Guid? o365ObjectId = searchResult.GetGuidValue(AttributeNames.AdmO365ObjectId);
                if (o365ObjectId != null)
                {
                    // The stored Guid is sent in "D" format, the hyphenated 8-4-4-4-12 hex form,
                    // using the invariant culture.
                    M365AccountInfo account = api.GetUserAccountByObjectId(o365ObjectId.Value.ToString("D", System.Globalization.CultureInfo.InvariantCulture),
                        GetUserAccountOptions.None);
                    if (account != null)
                    {
                        return account;
                    }

                    // A stored id that no longer resolves to an account is cleared so later calls
                    // stop trusting it. The search then falls through to the UPN and email
                    // lookups.
                    ResetM365ObjectId(searchResult);
                }

                string m365UserPrincipalName = GetM365UserPrincipalName(searchResult, tenant);
                if (!string.IsNullOrEmpty(m365UserPrincipalName))
                {
                    M365AccountInfo accountInfo = api.GetUserAccountByUpn(m365UserPrincipalName, GetUserAccountOptions.None);
                    if (accountInfo != null)
                    {
                        // A matching UPN alone is not enough: an account anchored to another
                        // directory object is skipped, and the search moves on to the email
                        // lookup.
                        if (IsAssociatedWithObject(accountInfo.ImmutableId, searchResult, sourceAnchorAttr, context))
                        {
                            SetM365ObjectId(searchResult, accountInfo.ObjectId, tenant.Id);
                            return accountInfo;
                        }
                    }
                }

                // Reached when the UPN lookup found nothing, could not build a UPN, or found an
                // account tied to another object.
                string primaryEmail = GetPrimaryEmailAddress(searchResult);
                if (!string.IsNullOrEmpty(primaryEmail))
                {
                    M365AccountInfo accountInfo = api.GetUserAccountByEmail(primaryEmail, GetUserAccountOptions.None);
                    if (accountInfo != null)
                    {
                        // The same association check as for the UPN applies, so an email shared
                        // with another anchored account does not link this object.
                        if (IsAssociatedWithObject(accountInfo.ImmutableId, searchResult, sourceAnchorAttr, context))
                        {
                            SetM365ObjectId(searchResult, accountInfo.ObjectId, tenant.Id);
                            return accountInfo;
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Creates the cloud account when lookup finds none and otherwise modifies the one found.
        /// When licenses change, the connector's cached recipient type for the object is reset. The
        /// result's first argument is true only for a newly created account.
        /// </summary>
        protected override SetM365AccountPropertiesResult SetPropertiesCore(AdsPath objectPath, 
            AdmM365AccountProperties properties, M365Tenant tenant, DirectoryConnectorOperationContext context)
        {
            bool areLicensesChanged;

            M365AccountInfo accountInfo = GetAccountInfo(objectPath, tenant, context);
            string objectId;
            if (accountInfo == null)
            {
                objectId = CreateNewM365User(objectPath, properties, tenant, context, out areLicensesChanged);
            }
            else
            {
                this.ModifyM365User(objectPath, accountInfo, properties, tenant, context, out areLicensesChanged);
                objectId = accountInfo.ObjectId;
            }

            if (areLicensesChanged)
            {
                Connector.ExchangeOperations.ResetRecipientTypeCache(objectPath, context);
            }

            return new SetM365AccountPropertiesResult(accountInfo == null, objectId, areLicensesChanged);
        }


        /// <summary>
        /// Decides whether a cloud account with this immutable id may be linked to the directory
        /// object. An empty immutable id means the account is not anchored, so it is accepted.
        /// Otherwise it matches if it equals the Base64 objectGuid. Failing that, it matches on the
        /// source anchor value when the tenant has a source anchor attribute, or on a scan of all
        /// attributes when it has none.
        /// </summary>
        private bool IsAssociatedWithObject(string immutableId, AdmSearchResult searchResult,
            AttributeType sourceAnchorType, DirectoryConnectorOperationContext context)
        {
            if (string.IsNullOrEmpty(immutableId))
            {
                return true;
            }

            Guid? objectGuid = searchResult.GetObjectGuid();
            // Example: an objectGuid's 16 bytes encode to a 24-character Base64 string ending in
            // "==". The comparison is Ordinal, so letter case matters.
            string generatedImmutableId = ConvertToImmutableId(objectGuid.Value);
            if (StringComparer.Ordinal.Equals(generatedImmutableId, immutableId))
            {
                return true;
            }

            //object without source anchor cannot be associated
            if (sourceAnchorType != null)
            {
                // When a source anchor attribute exists, its value alone decides the result, and
                // the full attribute scan below is never reached.
                object sourceAnchor = searchResult.GetValue<object>(sourceAnchorType.Name);
                return DoesPropertyEqualImmutableId(immutableId, sourceAnchor);
            }

            //user has no source anchor attribute
            //must retrieve all attributes and check for value
            searchResult = Connector.GetObject(searchResult.AdsPath, new string[] { "*" }, false, context);
            // Only single-valued attributes are compared, so a multi-valued attribute that holds
            // the id among other values never counts as a match.
            for (int i = 0; i < searchResult.Properties.Count; i++)
            {
                if (((searchResult.Properties[i].Values.Count == 1) &&
                     DoesPropertyEqualImmutableId(immutableId, searchResult.Properties[i].Values[0])))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Binary values are Base64-encoded before comparing, and string values are compared as
        /// they are. Null and any other value type never match.
        /// </summary>
        private static bool DoesPropertyEqualImmutableId(string immutableId, object value)
        {
            if (value == null)
            {
                return false;
            }

            byte[] binaryAttributeValue = value as byte[];
            if (binaryAttributeValue != null)
            {
                return StringComparer.Ordinal.Equals(immutableId, ConvertToImmutableId(binaryAttributeValue));
            }

            string stringAttributeValue = value as string;
            return stringAttributeValue != null && StringComparer.Ordinal.Equals(immutableId, stringAttributeValue);
        }


        private static string GetM365UserPrincipalName(AdmSearchResult searchResult, M365Tenant tenant)
        {
            // Computed once and used by both fallbacks below. It is null when no tenant domain is
            // both default and verified, which disables those fallbacks.
            M365Domain tenantDefaultVerifiedUpnSuffix = tenant.Domains.FirstOrDefault(
                x => x.IsDefault && x.Status == M365DomainStatus.Verified);


            string upn = searchResult.GetValue<string>(AttributeNames.UserPrincipalName);
            string resultUpn = null;

            if (!string.IsNullOrEmpty(upn))
            {
                PrincipalCracker upnCracker;
                try
                {
                    upn = upn.Trim();
                    upnCracker = new PrincipalCracker(upn);
                    foreach (M365Domain domain in tenant.Domains)
                    {
                        // Any verified domain qualifies here, not just the default one.
                        if (domain.Status == M365DomainStatus.Verified && StringComparer.OrdinalIgnoreCase.Equals(domain.Name, upnCracker.Domain))
                        {
                            resultUpn = upn;
                            break;
                        }
                    }
                }
                catch (FormatException)
                {
                    // A UPN the cracker cannot parse still reaches the fallback below, which then
                    // uses the whole trimmed string as the user part.
                    upnCracker = null;
                }
                if (string.IsNullOrEmpty(resultUpn) && tenantDefaultVerifiedUpnSuffix != null)
                {
                    // If we encounter a UPN with an unverified suffix (or that lacks the suffix altogether,
                    // as unqualified names are viable UPNs), we coerce it to the tenant's default domain.

                    resultUpn = PrincipalCracker.ToKerberosStyleName(upnCracker == null ? upn : upnCracker.Username, tenantDefaultVerifiedUpnSuffix.Name);
                }
            }

            if (string.IsNullOrEmpty(resultUpn))
            {
                string logonName = searchResult.GetValue<string>(AttributeNames.SamAccountName);
                if (!string.IsNullOrEmpty(logonName) && tenantDefaultVerifiedUpnSuffix != null)
                {
                    resultUpn = PrincipalCracker.ToKerberosStyleName(logonName, tenantDefaultVerifiedUpnSuffix.Name);
                }
            }

            if (string.IsNullOrEmpty(resultUpn))
            {
                return null;
            }

            return resultUpn;
        }


        /// <summary>
        /// Prefers the first proxy address that is both SMTP and primary, then falls back to the
        /// mail attribute, and returns null when neither is present.
        /// </summary>
        private static string GetPrimaryEmailAddress(AdmSearchResult searchResult)
        {
            string[] proxyAddresses = searchResult.GetValues<string>(AttributeNames.ProxyAddresses);
            if (proxyAddresses != null)
            {
                foreach (string proxyAddressString in proxyAddresses)
                {
                    var proxyAddress = AdmExchangeProxyAddress.Parse(proxyAddressString);
                    if (proxyAddress.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP && proxyAddress.IsPrimary)
                    {
                        return proxyAddress.Address;
                    }
                }
            }

            string mail = searchResult.GetValue<string>(AttributeNames.Mail);
            if (!string.IsNullOrEmpty(mail))
            {
                return mail;
            }

            return null;
        }


        /// <summary>
        /// Returns the schema attribute named by the tenant's SourceAnchor setting. It returns null
        /// when no source anchor is set, or when the attribute's OID starts with the prefix checked
        /// below, so such attributes are never read or written as the anchor. For a name the schema
        /// does not know, it returns null only when suppressException is true and otherwise lets
        /// the schema exception propagate.
        /// </summary>
        private static AttributeType GetSourceAnchorType(M365Tenant tenant, bool suppressException)
        {
            if (string.IsNullOrEmpty(tenant.SourceAnchor))
            {
                return null;
            }

            try
            {
                var sourceAnchorAttribute = ServiceDirectorySchemaProvider.Schema.GetAttributeType(tenant.SourceAnchor);
                if (sourceAnchorAttribute.Oid.StartsWith("1.3.6.1.4.1.15741.2", StringComparison.Ordinal))
                {
                    //extended schema attribute
                    return null;
                }
                return sourceAnchorAttribute;
            }
            catch (DirectorySchemaItemNotFoundException)
            {
                if (suppressException)
                {
                    return null;
                }

                throw;
            }
        }


        /// <summary>
        /// Guid.ToByteArray stores the first three Guid fields little-endian, so the Base64 text
        /// follows the objectGuid's byte order rather than its string form.
        /// </summary>
        private static string ConvertToImmutableId(Guid objectGuid)
        {
            return ConvertToImmutableId(objectGuid.ToByteArray());
        }


        private static string ConvertToImmutableId(byte[] binaryValue)
        {
            return Convert.ToBase64String(binaryValue);
        }


        /// <summary>
        /// Binds to the object behind the search result and saves, through M365StampingProperties,
        /// the cloud object id converted to a Guid together with the tenant id.
        /// </summary>
        private static void SetM365ObjectId(AdmSearchResult searchResult, string objectId, Guid tenantId)
        {
            IAdmObject admObject = AdmObjectBinder.BindToObject(searchResult, null, false);

            var stampingProperties = new M365StampingProperties(admObject)
            {
                ExternalDirectoryObjectId = AzureADUtils.ToObjectGuid(objectId),
                LastKnownAssociatedTenantId = tenantId
            }
            ;
            stampingProperties.Save(admObject);
        }


        /// <summary>
        /// Clears only the stamped cloud object id, and the last known tenant id is left as it is.
        /// </summary>
        private static void ResetM365ObjectId(AdmSearchResult searchResult)
        {
            IAdmObject admObject = AdmObjectBinder.BindToObject(searchResult, null, false);

            var stampingProperties = new M365StampingProperties(admObject)
            {
                ExternalDirectoryObjectId = null
            }
            ;
            stampingProperties.Save(admObject);
        }


        /// <summary>
        /// Creation runs in order: the immutable id is written to the source anchor, the account is
        /// created with it, then the password, temporary-password notice and licenses are applied,
        /// and finally the object is stamped with the new cloud id. Only creation failures abort
        /// the call, while password, notification and license failures become warnings. Returns the
        /// new cloud object id.
        /// </summary>
        private string CreateNewM365User(AdsPath objectPath, AdmM365AccountProperties properties,
            M365Tenant tenant, DirectoryConnectorOperationContext context, out bool areLicensesChanged)
        {
            AdmSearchResult searchResult = Connector.GetObject(objectPath, new string[]
            {
                AttributeNames.ObjectGuid,
                AttributeNames.ObjectClass,
                AttributeNames.UserPrincipalName,
                AttributeNames.SamAccountName,
                AttributeNames.DisplayName,
            },
            false, context);

            Guid? objectGuid = searchResult.GetObjectGuid();
            string immutableId = ConvertToImmutableId(objectGuid.Value);
            this.SaveImmutableIdInSourceAnchor(objectPath, immutableId, tenant, context);
            
            string m365UserPrincipalName = GetM365UserPrincipalName(searchResult, tenant);
            string displayName = GetTargetObjectDisplayName(searchResult);

            CreateM365UserAccountProperties createProperties = new CreateM365UserAccountProperties
            {
                ImmutableId = immutableId,
                UserPrincipalName = m365UserPrincipalName,
                DisplayName = displayName,
            };
            // Location and sign-in block are sent only when their modification flags are set.
            if (properties.LocationModificationEnabled)
            {
                createProperties.Location = properties.Location;
            }
            if (properties.SignInBlockedModificationEnabled)
            {
                createProperties.SignInBlocked = properties.SignInBlocked;
            }

            using (IM365Api api = this.CreateM365Api(tenant))
            {
                NewM365UserAccountInfo accountInfo;
                // The inner catch handles only a UPN conflict. If renaming fails, "throw;"
                // rethrows that original conflict, and the outer catch wraps it, or any other
                // M365Exception, into a DirectoryComException carrying the API message.
                try
                {
                    try
                    {
                        accountInfo = api.CreateUserAccount(createProperties);
                    }
                    catch (M365Exception e) when (e.Code == M365ErrorCode.ObjectConflict)
                    {
                        accountInfo = ResolveUserNameConflictAndCreateUserAccount(createProperties, api);
                        if (accountInfo == null)
                        {
                            throw;
                        }
                    }
                }
                catch (M365Exception e)
                {
                    throw new DirectoryComException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                        Microsoft365Strings.ErrorCreateO365AccountTemplate, e.Message), Interop.ComHresult.FromWin32(8245));
                }

                // passwordSet decides whether the temporary password returned by creation is still
                // in effect and must be shown or mailed.
                bool passwordSet = false;
                if (tenant.SynchronizePasswords)
                {
                    if (!string.IsNullOrEmpty(properties.InitialPassword))
                    {
                        try
                        {
                            api.SetUserAccountPassword(accountInfo.ObjectId, properties.InitialPassword, properties.MustChangePwdAtNextLogon);
                            passwordSet = true;
                        }
                        catch (Exception ex)
                        {
                            string errorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                                Microsoft365Strings.ErrorResetPasswordTemplate, ex.Message);
                            context.LogWarning(errorMessage);
                        }
                    }
                }

                // Reached when passwords are not synchronized, no initial password was given, or
                // setting it failed, provided creation returned a temporary password.
                if (!passwordSet && !string.IsNullOrEmpty(accountInfo.TempPassword))
                {
                    if (tenant.DisplayTemporaryPasswords)
                    {
                        string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Microsoft365Strings.TempPasswordWasSetTemplate,
                            accountInfo.TempPassword);
                        context.LogMessage(message);
                    }
                    if (tenant.EmailTemporaryPasswords)
                    {
                        SendSetTemporaryPasswordEmail(searchResult, tenant, m365UserPrincipalName, accountInfo.TempPassword, context);
                    }
                }

                // A license failure is logged and reports no change, so the account is still
                // stamped and its id returned.
                try
                {
                    M365LicenseAssignmentModification[] skuModifications = CreateSkuModifications(tenant, null, properties.Licenses);
                    areLicensesChanged = api.SetUserAccountLicenses(accountInfo.ObjectId, skuModifications);
                }
                catch (Exception ex)
                {
                    areLicensesChanged = false;
                    context.LogWarning(ex.Message);
                }
                
                // Stamping comes last, so the stored id is written only after the account exists
                // in the cloud.
                SetM365ObjectId(searchResult, accountInfo.ObjectId, tenant.Id);

                return accountInfo.ObjectId;
            }
        }


        private static NewM365UserAccountInfo ResolveUserNameConflictAndCreateUserAccount(CreateM365UserAccountProperties createProperties,
            IM365Api api)
        {
            DateTime now = DateTime.Now;
            // The generator is seeded from the current millisecond, a value from 0 to 999.
            Random seed = new Random(now.Millisecond);
            PrincipalCracker upnCracker = new PrincipalCracker(createProperties.UserPrincipalName);
            for (int i = 0; i < 5; i++)
            {
                createProperties.UserPrincipalName = PrincipalCracker.ToKerberosStyleName(
                    upnCracker.Username + seed.Next(1, 10000), upnCracker.Domain);
                try
                {
                    return api.CreateUserAccount(createProperties);
                }
                catch (M365Exception e) when (e.Code == M365ErrorCode.ObjectConflict)
                {
                    continue;
                }
            }

            return null;
        }


        /// <summary>
        /// Writes the immutable id into the source anchor attribute and replaces its values. A
        /// binary attribute gets the Base64-decoded bytes, and any other attribute gets the text
        /// itself. Nothing is written when the tenant has no usable source anchor. Any failure,
        /// including an unknown anchor name, is logged against the object's name and swallowed, so
        /// creation and update carry on.
        /// </summary>
        private void SaveImmutableIdInSourceAnchor(AdsPath objectPath, string immutableId, M365Tenant tenant, DirectoryConnectorOperationContext context)
        {
            try
            {
                var sourceAnchorAttr = GetSourceAnchorType(tenant, false);
                if (sourceAnchorAttr == null)
                {
                    //no source anchor
                    return;
                }

                PropertyModification immutableIdModification;
                if (sourceAnchorAttr.Syntax.Type.IsBinary())
                {
                    immutableIdModification = new PropertyModification(sourceAnchorAttr.Name, 
                        sourceAnchorAttr.Syntax.AdsType.Type, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                        new object[] { Convert.FromBase64String(immutableId) });
                    }
                else
                {
                    immutableIdModification = new PropertyModification(sourceAnchorAttr.Name, 
                        sourceAnchorAttr.Syntax.AdsType.Type, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                        new object[] { immutableId });
                }

                Connector.ModifyObject(objectPath, new PropertyModification[] { immutableIdModification }, context);
            }
            catch (Exception ex)
            {
                string objectName = ObjectNameHelper.GetObjectName(objectPath, ObjectNameFormattingOptions.None);
                Daldalio.Adaxes.Logger.Log(1307, objectName, 
                    new LogMessageOptions
                    {
                        Exception = ex,
                    });
            }
        }


        /// <summary>
        /// Uses displayName unless it is empty or only whitespace, in which case the object's name
        /// is used. The chosen displayName is returned untrimmed.
        /// </summary>
        private static string GetTargetObjectDisplayName(AdmSearchResult searchResult)
        {
            string displayName = searchResult.GetValue<string>(AttributeNames.DisplayName);
            if (!string.IsNullOrEmpty(displayName) && displayName.Trim().Length > 0)
            {
                return displayName;
            }

            return searchResult.Name;
        }


        private void SendSetTemporaryPasswordEmail(AdmSearchResult searchResult, M365Tenant tenant, string m365UserPrincipalName, 
            string tempPassword, DirectoryConnectorOperationContext context)
        {
            try
            {
                ValueReferencesHelper valueReferencesHelper = new ValueReferencesHelper(
                    Microsoft365Strings.WarningTempPwdEmailInvalidValRefTemplate,                    
                    Microsoft365Strings.WarningTempPwdEmailInvalidValRefsTemplate,
                    null
                    );
                string recipientsString = valueReferencesHelper.ResolveValueReference(tenant.TemporaryPasswordsRecipients,
                    (IAdmTop)AdmObjectBinder.BindToObject(searchResult, null, false));

                // Unresolved value references produce warnings rather than errors, and these
                // warnings are passed on to the operation log.
                foreach (string warning in valueReferencesHelper.Warnings)
                {
                    context.LogWarning(warning);
                }

                if (string.IsNullOrEmpty(recipientsString))
                {
                    return;
                }

                string[] rawRecipients = recipientsString.Split(';');
                List<string> emailRecipients = new List<string>();
                foreach (var rawRecipient in rawRecipients)
                {
                    string recipient = rawRecipient.Trim();
                    if (string.IsNullOrEmpty(recipient))
                    {
                        continue;
                    }

                    emailRecipients.Add(recipient);
                }

                if (emailRecipients.Count == 0)
                {
                    return;
                }
                string emailText = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            Microsoft365Strings.TempPwdNotificationText, m365UserPrincipalName, tempPassword);
                this.MailerFactory.Create().Send(string.Join(",", emailRecipients.ToArray()), Microsoft365Strings.TempPwdNotificationSubject, emailText, null, null);
            }
            catch (Exception ex)
            {
                string warning = string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    Microsoft365Strings.ErrorSendTempPasswordNotificationTemplate, ex.Message);
                context.LogWarning(warning);
            }
        }


        /// <summary>
        /// Returns the stamped cloud object id in default Guid format when one is present, and
        /// otherwise the id found by a full lookup. Throws a DirectoryComException when neither
        /// yields an id, which aborts the calling operation.
        /// </summary>
        private string GetO365ObjId(AdsPath objectPath, M365Tenant tenant, DirectoryConnectorOperationContext context)
        {
            List<string> attributesList = new List<string>();
            attributesList.AddRange(new string[]
            {
                AttributeNames.AdmO365ObjectId,
            }
            );

            AdmSearchResult searchResult = Connector.GetObject(objectPath, attributesList.ToArray(), false, context);
            Guid? objectId = searchResult.GetGuidValue(AttributeNames.AdmO365ObjectId);
            if (objectId != null)
            {
                return objectId.Value.ToString();
            }

            M365AccountInfo accountInfo = GetAccountInfo(objectPath, tenant, context);
            if (!string.IsNullOrEmpty(accountInfo?.ObjectId))
            {
                return accountInfo.ObjectId;
            }

            throw new DirectoryComException(Microsoft365Strings.UserDoesNotHaveO365Account);
        }
    }
}
