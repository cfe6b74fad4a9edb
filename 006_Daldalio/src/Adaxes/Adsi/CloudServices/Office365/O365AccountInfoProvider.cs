/*
 * Finds, creates or updates the Office 365 user account linked to a directory object, and records
 * any warnings for the caller. An account is located by three lookups in turn: the stored object
 * ID, then the primary SMTP address or mail, then a UPN built from the tenant's verified domains.
 * Each candidate counts only when its immutable ID matches the object's GUID, in base64, or its
 * source-anchor value. An existing account has its requested license changes reduced to the
 * effective ones before it is updated; a missing account is created, given a password and then
 * licensed. The stored tenant supplies credentials, domains, SKUs and password settings to every
 * step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <remarks/>
    internal class O365AccountInfoProvider
    {
        /// <summary>
        /// Each operation creates its own IO365Api from this factory with the tenant credential and
        /// disposes it at the end of a using block, so no API instance outlives a call.
        /// </summary>
        private IO365ApiFactory apiFactory;
        //it's important to store a tenant here
        //because there is no way to retrieve it from the API
        //after user account and tenant info update
        private O365Tenant tenant;

        /// <summary>
        /// Taken from the MailerFactory singleton in the constructor; it is used only to email
        /// temporary passwords.
        /// </summary>
        private IMailerFactory mailerFactory;

        /// <summary>
        /// Collects warning and information entries from every call on this instance; nothing here
        /// clears it, so entries from successive calls pile up.
        /// </summary>
        private List<AdmExecutionLogEntry> executionLogEntries = new List<AdmExecutionLogEntry>();

        /// <remarks/>
        public O365AccountInfoProvider(IO365ApiFactory apiFactory, O365Tenant tenant)
        {
            this.apiFactory = apiFactory;
            this.tenant = tenant;

            this.mailerFactory = MailerFactory.Instance;
        }

        /// <remarks/>
        public List<AdmExecutionLogEntry> ExecutionLogEntries
        {
            // Returns the field itself, so a caller holding the list sees entries added by later
            // calls.
            get { return this.executionLogEntries; }
        }

        /// <remarks/>
        public void UpdateO365Account(
            AdmO365AccountProperties accountProperties,
            IAssociatedObjectPropertyAccessor propertyAccessor,
            out bool areLicensesSaved)
        {
            // The lookup can also change the stored object ID as a side effect: it clears a stale
            // ID and saves the ID of an account found by email or UPN.
            O365AccountInfo accountInfo = this.GetO365AccountCore(propertyAccessor);

            if (accountInfo == null)
            {
                // A failed license assignment on a new account is logged as a warning rather than
                // thrown, which leaves areLicensesSaved false.
                this.CreateNewO365User(accountProperties, propertyAccessor, out areLicensesSaved);
            }
            else
            {
                // Rewrites the requested license list against the licenses the account holds now,
                // so the following update sends only the changes that take effect.
                NormilizeLicenseModifications(accountProperties, accountInfo);

                this.ModifyO365User(accountInfo, accountProperties);

                // ModifyO365User does not catch errors from the license call, so reaching this
                // line means the licenses were sent without an exception.
                areLicensesSaved = true;
            }

            // This test runs after both the create and the modify branch, so a tenant refresh is
            // queued whenever any license entry still has its assign or revoke flag set.
            bool licenseModificationsPresent = accountProperties.Licenses.Any(x => x.AssignedModificationEnabled);
            if (licenseModificationsPresent)
            {
                //After licenses changed the O365 tenant info needs to be updated
                //because subscribed sku info and consumed units are changed indirectly,
                //which means that they are not accessible via Get-O365Credentials cmdlet.
                //There is no simple response to the Set-O365UserAccount cmdlet, e.g. an updated tenant info.
                var updateTenantInfoTask = new UpdateO365TenantInfoTask(this.tenant);
                // The task is started asynchronously and not awaited, so tenant data such as
                // consumed units may still be old when this method returns.
                TaskManager.Instance.ExecuteTaskAsync(updateTenantInfoTask);

                // Clears the stamped recipient type on a freshly bound copy of the object once
                // licenses have changed.
                ResetO365StampedRecipientType(propertyAccessor);
            }
        }

        /// <remarks/>
        public O365AccountInfo GetO365Account(IAssociatedObjectPropertyAccessor propertyAccessor)
        {
            // Public entry point for the lookup; it has the same side effects on the stored object
            // ID as the update path.
            return this.GetO365AccountCore(propertyAccessor);
        }

        /// <summary>
        /// Reduces the license requests to those that change something. With RevokeAllLicenses set,
        /// only the listed licenses the user holds become explicit revokes. Otherwise an assign is
        /// kept when the user lacks the license or service changes are requested, and a revoke is
        /// kept only when the user holds the license. Example: the user holds A and B, and the
        /// request is assign A (no service changes), revoke C, assign D; only assign D remains. In
        /// both branches RevokeAllLicenses ends false.
        /// </summary>
        internal static void NormilizeLicenseModifications(AdmO365AccountProperties properties, O365AccountInfo accountInfo)
        {
            //The purpose of this method is to keep license modifications
            //for those licenses that can be actually assigned or revoked.

            if (!properties.RevokeAllLicenses)
            {
                // With nothing flagged for change and no revoke-all, the list is left exactly as
                // given.
                bool licenseModificationsPresent = properties.LicenseList.Any(x => x.AssignedModificationEnabled);
                if (!licenseModificationsPresent)
                {
                    return;
                }
            }

            // Current licenses are keyed by SKU part number, ignoring case; if two share a part
            // number, the later one wins.
            var currentlyAssignedLicenses = new Dictionary<string, O365UserLicense>(accountInfo.Licenses.Count, StringComparer.OrdinalIgnoreCase);
            foreach (O365UserLicense currentlyAssignedLicense in accountInfo.Licenses)
            {
                currentlyAssignedLicenses[currentlyAssignedLicense.SkuPartNumber] = currentlyAssignedLicense;
            }

            if (properties.RevokeAllLicenses)
            {
                var normilizedLicenses = new List<AdmO365License>(currentlyAssignedLicenses.Count);
                foreach (AdmO365License licenseModification in properties.LicenseList)
                {
                    // Revoke-all walks only the requested list, so a license the user holds that
                    // is absent from that list is not revoked.
                    if (currentlyAssignedLicenses.ContainsKey(licenseModification.Sku.SkuPartNumber))
                    {
                        // A new entry is built from the requested one and forced into an explicit
                        // revoke whatever its own flags said.
                        var newLicenseModification = new AdmO365License(licenseModification);
                        newLicenseModification.Assigned = false;
                        newLicenseModification.AssignedModificationEnabled = true;

                        normilizedLicenses.Add(newLicenseModification);
                    }
                }

                properties.LicenseList = normilizedLicenses;
                properties.RevokeAllLicenses = false;
            }
            else
            {
                var normilizedLicenses = new List<AdmO365License>(currentlyAssignedLicenses.Count);
                foreach (AdmO365License licenseModification in properties.LicenseList)
                {
                    if (licenseModification.AssignedModificationEnabled)
                    {
                        bool currentlyAssigned = currentlyAssignedLicenses.ContainsKey(licenseModification.Sku.SkuPartNumber);

                        if (licenseModification.Assigned)
                        {
                            // Created lazily; it stays null when no service under this license has
                            // its change flag set, and that null drives the keep-or-drop test
                            // below.
                            Dictionary<string, IAdmO365ServiceAssignment> currentServiceModifications = null;
                            foreach (IAdmO365ServiceAssignment serviceModification in licenseModification.Services)
                            {
                                if (serviceModification.AssignedModificationEnabled)
                                {
                                    if (currentServiceModifications == null)
                                    {
                                        currentServiceModifications = new Dictionary<string, IAdmO365ServiceAssignment>(StringComparer.OrdinalIgnoreCase);
                                    }
                                    // Service names are matched ignoring case; a repeated name
                                    // keeps the last entry.
                                    currentServiceModifications[serviceModification.Service.ServiceName] = serviceModification;
                                }
                            }

                            // Assigned is true on this branch, so the first test means the user
                            // does not hold the license yet.
                            if (currentlyAssigned != licenseModification.Assigned || currentServiceModifications != null)
                            {
                                var newLicenseModification = new AdmO365License(licenseModification);
                                newLicenseModification.Assigned = true;
                                newLicenseModification.AssignedModificationEnabled = true;

                                if (currentServiceModifications != null)
                                {
                                    foreach (IAdmO365ServiceAssignment serviceModification in licenseModification.Services)
                                    {
                                        IAdmO365ServiceAssignment normalizedModification;
                                        if (!currentServiceModifications.TryGetValue(serviceModification.Service.ServiceName, out normalizedModification))
                                        {
                                            serviceModification.AssignedModificationEnabled = false;
                                        }
                                        else
                                        {
                                            serviceModification.Assigned = normalizedModification.Assigned;
                                            serviceModification.AssignedModificationEnabled = true;
                                        }
                                    }
                                }

                                normilizedLicenses.Add(newLicenseModification);
                            }
                        }
                        else if (currentlyAssigned)
                        {
                            // A revoke survives only for a license the user currently holds;
                            // revoking an unheld license is dropped as a no-op.
                            var newLicenseModification = new AdmO365License(licenseModification);
                            newLicenseModification.Assigned = false;
                            newLicenseModification.AssignedModificationEnabled = true;
                            normilizedLicenses.Add(newLicenseModification);
                        }
                    }
                }

                // Requests without their change flag set are left out of the new list entirely,
                // not kept as disabled entries.
                properties.LicenseList = normilizedLicenses;
                properties.RevokeAllLicenses = false;
            }
        }

        /// <summary>
        /// Tries the stored object ID, then the primary email, then the computed UPN, opening one
        /// API instance for all three. A hit by email or UPN stores that account's object ID so the
        /// next call takes the first path. It returns null when no lookup gives an account that
        /// passes the association check.
        /// </summary>
        private O365AccountInfo GetO365AccountCore(IAssociatedObjectPropertyAccessor propertyAccessor)
        {
            using (IO365Api api = this.apiFactory.CreateApi(this.tenant.Credential))
            {
                Guid? objectId = propertyAccessor.GetO365ObjectId();
                if (objectId.HasValue)
                {
                    O365AccountInfo accountInfo = api.GetUserAccountByObjectId(objectId.Value);
                    if (accountInfo != null && this.IsAssociatedWithObject(accountInfo, propertyAccessor))
                    {
                        return accountInfo;
                    }

                    // The stored ID is cleared before the fallbacks run, so a stale ID does not
                    // survive even when they also find nothing.
                    propertyAccessor.SaveO365ObjectId(null);
                }

                // Prefers the primary SMTP proxy address and falls back to the mail attribute; a
                // null or empty result skips this lookup.
                string primaryEmailAddress = GetPrimaryEmailAddress(propertyAccessor);
                if (!string.IsNullOrEmpty(primaryEmailAddress))
                {
                    O365AccountInfo accountInfo = api.GetUserAccountByEmail(primaryEmailAddress);
                    if (accountInfo != null && this.IsAssociatedWithObject(accountInfo, propertyAccessor))
                    {
                        propertyAccessor.SaveO365ObjectId(accountInfo.ObjectId);

                        return accountInfo;
                    }
                }

                // May be null when neither the UPN nor the sAMAccountName can be placed in a
                // verified domain, which skips the last lookup.
                string o365UserPrincipalName = this.GetO365UserPrincipalName(propertyAccessor);
                if (!string.IsNullOrEmpty(o365UserPrincipalName))
                {
                    O365AccountInfo accountInfo = api.GetUserAccountByUpn(o365UserPrincipalName);
                    if (accountInfo != null && this.IsAssociatedWithObject(accountInfo, propertyAccessor))
                    {
                        propertyAccessor.SaveO365ObjectId(accountInfo.ObjectId);

                        return accountInfo;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creation writes the immutable ID into the source anchor first; a failure there is only
        /// logged. It then creates the account and sets the initial or a temporary password.
        /// Licenses are applied last, and their failure is a warning only. An O365Exception during
        /// creation is rethrown as DirectoryComException before the object ID is stored; other
        /// exception types from that call propagate unchanged.
        /// </summary>
        private void CreateNewO365User(AdmO365AccountProperties accountProperties, IAssociatedObjectPropertyAccessor propertyAccessor, out bool areLicensesSaved)
        {
            // The immutable ID is the base64 form of the GUID's 16 bytes. 16 bytes fill six 3-byte
            // groups with one byte left over, which gives 24 characters ending in two padding
            // signs.
            string immutableId = ConvertToImmutableId(propertyAccessor.GetAdmObject().ObjectInfo.ObjectGuid);

            // Runs before the account exists in the tenant, so the anchor is written even when
            // creation later fails.
            this.SaveImmutableIdInSourceAnchor(immutableId, propertyAccessor.GetAdmObject());

            string o365UserPrincipalName = this.GetO365UserPrincipalName(propertyAccessor);
            string targetObjectDisplayName = GetTargetObjectDisplayName(propertyAccessor);
            var properties = new CreateO365UserAccountProperties(immutableId, o365UserPrincipalName, targetObjectDisplayName);

            // Location and sign-in state are copied only when their change flags are set;
            // otherwise the create properties keep their defaults.
            if (accountProperties.LocationModificationEnabled)
            {
                properties.Location = accountProperties.Location;
            }

            if (accountProperties.SignInBlockedModificationEnabled)
            {
                properties.SignInBlocked = accountProperties.SignInBlocked;
            }

            // The out parameter is set here and turns true only after the license call returns.
            areLicensesSaved = false;

            NewO365UserAccountInfo newAccount;
            using (IO365Api api = this.apiFactory.CreateApi(this.tenant.Credential))
            {
                try
                {
                    newAccount = api.CreateUserAccount(properties);
                }
                catch (O365Exception ex)
                {
                    //some problem with an api request, creating an appropriate exception
                    string message = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorCreateO365AccountTemplate, ex.Message);
                    // The API's message is wrapped in a localized template with a fixed Win32 code
                    // passed to ComHresult.FromWin32, so callers see a directory COM error.
                    throw new DirectoryComException(message, ComHresult.FromWin32(8245));
                }

                bool passwordIsSet = false;

                // The initial password is pushed only when the tenant synchronizes passwords and a
                // non-empty password was supplied; any failure becomes a warning with code 0.
                if (this.tenant.SynchronizePasswords &&
                    !string.IsNullOrEmpty(accountProperties.InitialPassword))
                {
                    try
                    {
                        api.SetUserAccountPassword(newAccount.ObjectId, accountProperties.InitialPassword);
                        passwordIsSet = true;
                    }
                    catch (Exception ex)
                    {
                        //if not fall back to the temporary generated password
                        string warning = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorResetPasswordTemplate, ex.Message);
                        this.executionLogEntries.Add(new AdmExecutionLogEntry(0, MessageType.Warning, warning, null));
                    }
                }

                // The temporary password is used only when no password was set and the API
                // returned one; it can be both shown in the log and emailed, depending on two
                // independent tenant flags.
                if (!passwordIsSet && !string.IsNullOrEmpty(newAccount.TempPassword))
                {
                    //if not fall back to the temporary generated password
                    if (this.tenant.DisplayTemporaryPasswords)
                    {
                        string fallbackMessage = string.Format(CultureInfo.CurrentCulture, Office365Strings.TempPasswordWasSetTemplate, newAccount.TempPassword);
                        //info message ('cause it is explicitly requested by a user)
                        this.executionLogEntries.Add(new AdmExecutionLogEntry(0, MessageType.Information, fallbackMessage, null));
                    }
                    if (this.tenant.EmailTemporaryPasswords)
                    {
                        this.SendSetTemporaryPasswordEmail(propertyAccessor, o365UserPrincipalName, newAccount.TempPassword);
                    }
                }

                //at this point user is created, so it doesn't make
                //sense to roll back if something goes wrong while setting a licenses,
                // that's why exception handling is needed

                try
                {
                    //setting new user license
                    var licenseModifications = CreateSkuModifications(this.tenant, null, accountProperties.Licenses);
                    // A null current-license list is passed because the account is new, so every
                    // tenant SKU starts as not held.
                    api.SetUserAccountLicenses(newAccount.ObjectId, licenseModifications);
                    areLicensesSaved = true;
                }
                catch (Exception ex)
                {
                    // The warning carries the HRESULT taken from the exception.
                    var entry = new AdmExecutionLogEntry(ExceptionHelper.ExtractHResult(ex), MessageType.Warning, ex.Message, null);
                    this.executionLogEntries.Add(entry);
                }
            }
            // Reached only when creation succeeded, so the object ID is stored even if the
            // password or license steps failed.
            propertyAccessor.SaveO365ObjectId(newAccount.ObjectId);
        }

        /// <summary>
        /// Stores the immutable ID in the tenant's source-anchor attribute. For octet-string syntax
        /// the base64 text is decoded back to its 16 raw bytes; any other syntax gets the string
        /// itself. SetInfoEx commits only that one attribute. With no anchor configured, or an
        /// excluded attribute, nothing is written.
        /// </summary>
        private void SaveImmutableIdInSourceAnchor(string immutableId, IAdmObject admObject)
        {
            try
            {
                // Called with suppressException false, so an anchor name missing from the schema
                // throws; the catch below turns that into a log entry.
                NtdsAttributeType sourceAnchorType = this.GetSourceAnchorType(admObject, false);
                if (sourceAnchorType == null)
                {
                    return;
                }

                if (sourceAnchorType.NtdsAttributeSyntax.NtdsSyntax == NtdsSyntax.OctetString)
                {
                    admObject.Put(sourceAnchorType.Name, Convert.FromBase64String(immutableId));
                }
                else
                {
                    admObject.Put(sourceAnchorType.Name, immutableId);
                }
                admObject.SetInfoEx(new[] { sourceAnchorType.Name });
            }
            catch (Exception ex)
            {
                //suppress any exceptions, the important thing
                //is to create an account in O365

                string objectName = ObjectNameHelper.GetObjectName(admObject, ObjectNameFormattingOptions.IncludeParentPath);
                string message = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorSaveImmutableIDTemplate, objectName);
                // This goes to the service Logger, not to the execution log, so the caller does
                // not see the failure.
                Logger.Log(MessageType.Error, message, ex);
            }
        }

        /// <summary>
        /// Sends location and sign-in changes first, wrapping an O365Exception as a directory COM
        /// error. Licenses are set afterwards on the same API instance. Errors from the license
        /// call are not caught here and reach the caller unchanged.
        /// </summary>
        private void ModifyO365User(O365AccountInfo accountInfo, AdmO365AccountProperties accountProperties)
        {
            var properties = new UpdateO365UserAccountProperties();

            if (accountProperties.LocationModificationEnabled)
            {
                properties.Location = accountProperties.Location;
            }

            if (accountProperties.SignInBlockedModificationEnabled)
            {
                properties.SignInBlocked = accountProperties.SignInBlocked;
            }

            using (IO365Api api = this.apiFactory.CreateApi(this.tenant.Credential))
            {
                try
                {
                    api.UpdateUserAccount(accountInfo.ObjectId, properties);
                }
                catch (O365Exception ex)
                {
                    //some problem with an api request, creating an appropriate exception
                    string message = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorModifyO365AccountTemplate, ex.Message);
                    throw new DirectoryComException(message, ComHresult.FromWin32(8245));
                }

                // Passing the current licenses keeps every held SKU marked as assigned, so only
                // SKUs with an enabled request change.
                var licenseModifications = CreateSkuModifications(this.tenant, accountInfo.Licenses, accountProperties.Licenses);
                api.SetUserAccountLicenses(accountInfo.ObjectId, licenseModifications);
            }
        }

        /// <summary>
        /// Accounts with no immutable ID never match. A match is an exact, case-sensitive equality
        /// with the base64 GUID, or else with the configured source-anchor value. When no anchor
        /// type is available, any single-valued property of the object that equals the immutable ID
        /// also counts.
        /// </summary>
        private bool IsAssociatedWithObject(O365AccountInfo o365AccountInfo, IAssociatedObjectPropertyAccessor propertyAccessor)
        {
            //Exchange Online still can assign a SourceAnchor even if user has been disabled
            //Unfortunately this value has nothing with immutableId specified in the sourceAnchor property
            //Immutable ID is available only in disabled user accounts 
            if (string.IsNullOrEmpty(o365AccountInfo.ImmutableId))
            {
                return false;
            }

            string expectedImmutableId = ConvertToImmutableId(propertyAccessor.GetAdmObject().ObjectInfo.ObjectGuid);
            // Ordinal comparison is used because base64 text is case-sensitive.
            if (StringComparer.Ordinal.Equals(expectedImmutableId, o365AccountInfo.ImmutableId))
            {
                return true;
            }

            IAdmObject obj = propertyAccessor.GetAdmObject();
            // Here a missing schema attribute yields null instead of an exception, which sends the
            // check to the property scan below.
            NtdsAttributeType sourceAnchorAttrType = this.GetSourceAnchorType(obj, true);

            if (sourceAnchorAttrType != null)
            {
                // The value is read with a null default, and a null value never matches.
                object sourceAnchorValue = AdsiHelper.GetAttributeValue<object>(propertyAccessor.GetAdmObject(), sourceAnchorAttrType.Name, null);
                return DoesPropertyEqualImmutableId(o365AccountInfo.ImmutableId, sourceAnchorValue);
            }
            else
            {
                //in AdmObject a designated attribute type can be absent in mandatary and optional properties
                //so an extended property list should be used
                IADs admObject = (IADs)propertyAccessor.GetAdmObject();
                // GetInfo reloads the property cache so the list below includes the object's
                // extended properties.
                admObject.GetInfo();

                var props = (IAdmPropertyList)admObject;
                // Only entries with exactly one raw value are compared; multi-valued attributes
                // are skipped.
                for (int i = 0; i < props.PropertyCount; i++)
                {
                    var entry = (IADsPropertyEntry)props.Item(i);

                    var filteredEntries = AdsPropertyEntry.ExtractRawValues<object>(entry, false);
                    if (filteredEntries != null &&
                        filteredEntries.Length == 1 &&
                        DoesPropertyEqualImmutableId(o365AccountInfo.ImmutableId, filteredEntries[0]))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A byte array is converted to base64 and compared, a string is compared as is, and any
        /// other type or null is no match. Example: an attribute holding the GUID's 16 bytes gives
        /// the same 24-character string as the GUID conversion.
        /// </summary>
        private static bool DoesPropertyEqualImmutableId(string immutableId, object value)
        {
            if (value == null)
            {
                return false;
            }

            var binaryValue = value as byte[];
            if (binaryValue != null)
            {
                string obfuscatedValue = ConvertToImmutableId(binaryValue);
                return StringComparer.Ordinal.Equals(immutableId, obfuscatedValue);
            }

            var stringValue = value as string;
            if (stringValue != null)
            {
                return StringComparer.Ordinal.Equals(immutableId, stringValue);
            }

            return false;
        }

        private string GetO365UserPrincipalName(IAssociatedObjectPropertyAccessor propertyAccessor)
        {
            // Null when the tenant has no default domain that is also verified, which turns off
            // every fallback below.
            O365Domain verifiedDefaultDomain = this.tenant.Domains.FirstOrDefault(x => x.IsDefault && x.Status == O365DomainStatus.Verified);
            string upnOrSamaccountName = propertyAccessor.GetUserPrincipalName();
            string o365Upn = null;
            if (!string.IsNullOrEmpty(upnOrSamaccountName))
            {
                PrincipalCracker princ;
                try
                {
                    // The trimmed value is both parsed and, on a match, returned.
                    upnOrSamaccountName = upnOrSamaccountName.Trim();
                    princ = new PrincipalCracker(upnOrSamaccountName);

                    //if O365 tenant has been verifying (not "unverifying")
                    //O365 namespace isn't returned via above API.
                    //That's why a full list of verified domains is used
                    //to validate a UPN namespace
                    foreach (O365Domain domain in this.tenant.Domains)
                    {
                        if (domain.Status == O365DomainStatus.Verified &&
                            StringComparer.OrdinalIgnoreCase.Equals(domain.Name, princ.Domain))
                        {
                            o365Upn = upnOrSamaccountName;
                            break;
                        }
                    }
                }
                catch (FormatException)
                {
                    // A value that cannot be parsed as a principal is treated as a bare user name
                    // in the fallback below.
                    princ = null;
                }
                if (string.IsNullOrEmpty(o365Upn))
                {
                    if (verifiedDefaultDomain != null)
                    {
                        o365Upn = PrincipalCracker.ToKerberosStyleName(princ == null ? upnOrSamaccountName : princ.Username, verifiedDefaultDomain.Name);
                    }
                }
            }

            // Reached when the UPN was empty or could not be mapped; the sAMAccountName is tried
            // with the default verified domain.
            if (string.IsNullOrEmpty(o365Upn))
            {
                string o365accountName = propertyAccessor.GetSamAccountName();
                if (!string.IsNullOrEmpty(o365accountName) && verifiedDefaultDomain != null)
                {
                    o365Upn = PrincipalCracker.ToKerberosStyleName(o365accountName, verifiedDefaultDomain.Name);
                }
            }

            // Turns an empty string into null so callers need only a null check.
            if (string.IsNullOrEmpty(o365Upn))
            {
                return null;
            }

            return o365Upn;
        }

        /// <summary>
        /// The first proxy address that is both SMTP and primary wins; without one, a non-empty
        /// mail value is used, and otherwise the result is null.
        /// </summary>
        private static string GetPrimaryEmailAddress(IAssociatedObjectPropertyAccessor propertyAccessor)
        {
            var proxyAddresses = propertyAccessor.GetProxyAddresses();
            if (proxyAddresses != null)
            {
                foreach (string proxyAddressStr in proxyAddresses)
                {
                    var proxyAddress = AdmExchangeProxyAddress.Parse(proxyAddressStr);
                    if (proxyAddress.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP &&
                        proxyAddress.IsPrimary)
                    {
                        return proxyAddress.Address;
                    }
                }
            }

            string mail = propertyAccessor.GetMail();
            if (!string.IsNullOrEmpty(mail))
            {
                return mail;
            }

            return null;
        }

        /// <summary>
        /// Uses the display name unless it is empty or only whitespace, returning it untrimmed;
        /// otherwise it falls back to the object's name.
        /// </summary>
        private static string GetTargetObjectDisplayName(IAssociatedObjectPropertyAccessor propertyAccessor)
        {
            string displayName = propertyAccessor.GetDisplayName();
            if (!string.IsNullOrEmpty(displayName) && displayName.Trim().Length > 0)
            {
                return displayName;
            }

            return propertyAccessor.GetName();
        }

        /// <summary>
        /// Binds a new object by its ADS path, sets the stamped recipient type to null and saves it
        /// through the stamping properties.
        /// </summary>
        private static void ResetO365StampedRecipientType(IAssociatedObjectPropertyAccessor propertyAccessor)
        {
            var admObject = AdmObjectBinder.BindToObject(propertyAccessor.AdsPath, null, false, null);

            var stampingProperties = new O365StampingProperties(admObject);
            stampingProperties.RecipientType = null;
            stampingProperties.Save(admObject);
        }

        /// <summary>
        /// Resolves the tenant's recipient template against the object, splits the result on
        /// semicolons, trims each part and drops empty ones, then sends one message to the rest
        /// joined by commas. Example: " a@x; ;b@y " becomes "a@x,b@y". Any exception becomes a
        /// warning with code 1, so a mail failure never fails account creation.
        /// </summary>
        private void SendSetTemporaryPasswordEmail(IAssociatedObjectPropertyAccessor propertyAccessor, string o365UserPrincipalName, string tempPassword)
        {
            try
            {
                var valueRefsHelper = new ValueReferencesHelper(Office365Strings.WarningTempPwdEmailInvalidValRefTemplate,
                    Office365Strings.WarningTempPwdEmailInvalidValRefsTemplate, null);

                string needsToMailer = valueRefsHelper.ResolveValueReference(this.tenant.TemporaryPasswordsRecipients, propertyAccessor.GetAdmObject());
                // Resolution warnings are recorded even when the resolved text is empty and no
                // mail is sent.
                this.AddWarnings(valueRefsHelper.Warnings);

                if (string.IsNullOrEmpty(needsToMailer))
                {
                    return;
                }

                string[] emailRecipients = needsToMailer.Split(';');
                var emailCollection = new List<string>();
                foreach (string email in emailRecipients)
                {
                    //There is no need to validate email addresses,
                    //it can expose some portion of data for an error log
                    string trimmedEmail = email.Trim();
                    if (!string.IsNullOrEmpty(trimmedEmail))
                    {
                        emailCollection.Add(trimmedEmail);
                    }
                }

                if (emailCollection.Count == 0)
                {
                    return;
                }

                string messageText = string.Format(CultureInfo.CurrentCulture, Office365Strings.TempPwdNotificationText,
                    o365UserPrincipalName, tempPassword);

                // The mailer is disposed right after this one send.
                using (IMailer mailer = this.mailerFactory.Create())
                {
                    mailer.Send(string.Join(",", emailCollection.ToArray()), Office365Strings.TempPwdNotificationSubject,
                        messageText, null, null, null, null);
                }
            }
            catch (Exception ex)
            {
                //temporary password notification takes a lower priority
                //than 'create user' query, that's why any exceptions are suppressed

                string error = string.Format(CultureInfo.CurrentCulture,
                    Office365Strings.ErrorSendTempPasswordNotificationTemplate, ex.Message);
                this.executionLogEntries.Add(new AdmExecutionLogEntry(1, MessageType.Warning, error, null));
            }
        }

        /// <summary>
        /// Adds each string as its own warning entry with code 1.
        /// </summary>
        private void AddWarnings(IList<string> warnings)
        {
            foreach (string warning in warnings)
            {
                var entry = new AdmExecutionLogEntry(1, MessageType.Warning, warning, null);
                this.executionLogEntries.Add(entry);
            }
        }

        /// <summary>
        /// Returns the schema attribute named by the tenant's source-anchor setting, or null when
        /// the setting is empty or the attribute's identifier has the excluded prefix. A
        /// SchemaItemNotFoundException becomes null only when suppressException is true. Any other
        /// exception propagates to the caller.
        /// </summary>
        private NtdsAttributeType GetSourceAnchorType(IAdmObject admObject, bool suppressException)
        {
            if (string.IsNullOrEmpty(this.tenant.SourceAnchor))
            {
                return null;
            }

            try
            {
                var sourceAnchorAttrType = admObject.ObjectInfo.GetServerInfo().Schema.GetAttributeType(this.tenant.SourceAnchor);

                // ms-DS-Consistency-Guid should never be used as a source anchor, since it is deprecated
                // and contains a different sequence of bytes than the immutable id generated here
                if (sourceAnchorAttrType.ObjectIdentifier.StartsWith("1.3.6.1.4.1.15741.2", StringComparison.Ordinal))
                {
                    // The prefix test is an ordinal StartsWith, so every identifier that begins
                    // with that text is excluded.
                    return null;
                }

                return sourceAnchorAttrType;
            }
            catch (SchemaItemNotFoundException)
            {
                if (suppressException)
                {
                    return null;
                }
                // A bare throw keeps the original stack trace for the caller's handler.
                throw;
            }
        }

        /// <summary>
        /// Guid.ToByteArray stores the first three GUID fields little-endian, so the bytes differ
        /// in order from the GUID's text form; the result is always 24 base64 characters.
        /// </summary>
        private static string ConvertToImmutableId(Guid objectGuid)
        {
            byte[] binaryValue = objectGuid.ToByteArray();
            return ConvertToImmutableId(binaryValue);
        }

        private static string ConvertToImmutableId(byte[] binaryValue)
        {
            return Convert.ToBase64String(binaryValue);
        }

        /// <summary>
        /// Builds one modification for each tenant SKU part number, using the dictionary's default
        /// case-sensitive comparer, and keeps the first SKU on a duplicate. It marks the SKUs the
        /// user holds, then applies each enabled request. An unknown or disabled SKU throws a
        /// directory COM error. Every tenant SKU is returned, including untouched ones. Example:
        /// tenant SKUs A, B and C, the user holds A, and the request revokes A; A gets IsAssigned
        /// true and IsBeingAssigned false, while B and C stay unchanged.
        /// </summary>
        private static O365LicenseAssignmentModification[] CreateSkuModifications(O365Tenant associatedTenant, IList<Office365.O365UserLicense> currentlyAssignedLicenses, IAdmO365License[] admLicenses)
        {
            var skuModifications = new Dictionary<string, O365LicenseAssignmentModification>();

            foreach (O365Sku sku in associatedTenant.Skus)
            {
                if (!skuModifications.ContainsKey(sku.SkuPartNumber))
                {
                    var newLicense = new O365LicenseAssignmentModification(sku);
                    skuModifications.Add(sku.SkuPartNumber, newLicense);
                }
            }

            if (currentlyAssignedLicenses != null)
            {
                foreach (Office365.O365UserLicense license in currentlyAssignedLicenses)
                {
                    O365LicenseAssignmentModification modification;
                    if (skuModifications.TryGetValue(license.SkuPartNumber, out modification))
                    {
                        modification.IsAssigned = true;
                    }
                }
            }

            foreach (IAdmO365License license in admLicenses)
            {
                if (license.AssignedModificationEnabled)
                {
                    O365LicenseAssignmentModification modification;
                    if (!skuModifications.TryGetValue(license.Sku.SkuPartNumber, out modification))
                    {
                        //at this point ActiveDirectoryHelper can't return different collections:
                        //For both existing and newly created objects the license list is retrieved from the
                        //tenant and all not included SKUs will have "Assigned modification enabled" state set to False
                        string message = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorAssignRevokeLicensePlanNotAvailableTemplate, license.Sku.DisplayName);
                        throw new DirectoryComException(message, ComHresult.FromWin32(8245));
                    }

                    // The Enabled check reads the tenant's SKU stored in the modification, not the
                    // SKU on the request.
                    if (!modification.Sku.Enabled)
                    {
                        string message = string.Format(CultureInfo.CurrentCulture, Office365Strings.ErrorAssignRevokeLicensePlanDisabledTemplate, license.Sku.DisplayName);
                        throw new DirectoryComException(message, ComHresult.FromWin32(8245));
                    }

                    // Set for every enabled request, whether it assigns or revokes; SKUs without a
                    // request keep their default.
                    modification.IsBeingAssigned = license.Assigned;
                    if (license.Assigned && ServiceModificationsExist(license))
                    {
                        //updating services
                        modification.Sku = new O365Sku(modification.Sku);
                        // The modification receives a new O365Sku built from the tenant's one
                        // before its services are edited.
                        ApplyServiceModifications(modification, license, currentlyAssignedLicenses);
                    }
                }
            }

            return skuModifications.Values.ToArray();
        }

        /// <summary>
        /// True only when the license implements IAdmO365License2 and at least one of its service
        /// assignments has its change flag set.
        /// </summary>
        private static bool ServiceModificationsExist(IAdmO365License license)
        {
            if (license == null)
            {
                return false;
            }

            var license2 = license as IAdmO365License2;
            if (license2 == null)
            {
                return false;
            }

            var services = license2.Services;
            if (services == null || services.Length == 0)
            {
                return false;
            }

            foreach (IAdmO365ServiceAssignment serviceAssignment in services)
            {
                if (serviceAssignment.AssignedModificationEnabled)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Requested service states come first. Each remaining service takes the state the user
        /// currently has under the same SKU part number. If the user does not hold that SKU, or the
        /// account is new, the service keeps the state the SKU object already has. Example:
        /// services S1, S2 and S3, a request to turn S1 off, and a user who has S2 off and S3 on
        /// give S1 off, S2 off and S3 on.
        /// </summary>
        private static void ApplyServiceModifications(O365LicenseAssignmentModification modification, IAdmO365License license,
            IList<O365UserLicense> currentlyAssignedLicenses)
        {
            var license2 = license as IAdmO365License2;
            if (license2 == null)
            {
                return;
            }

            Dictionary<string, bool> originalModifications = null;
            foreach (IAdmO365ServiceAssignment serviceAssignment in license2.Services)
            {
                if (serviceAssignment.AssignedModificationEnabled)
                {
                    if (originalModifications == null)
                    {
                        originalModifications = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                    }

                    originalModifications[serviceAssignment.Service.ServiceName] = serviceAssignment.Assigned;
                }
            }

            // Built lazily, at most once; when the user does not hold the SKU it stays empty, so
            // no service changes in that branch.
            Dictionary<string, bool> currentModifications = null;
            foreach (AdmO365Service modifiedService in modification.Sku.Services)
            {
                bool enabled;
                if (originalModifications != null && originalModifications.TryGetValue(modifiedService.ServiceName, out enabled))
                {
                    modifiedService.Enabled = enabled;
                }
                else
                {
                    //if modification if missing in the original modification list
                    //its state should be the same as the user currently has
                    if (currentModifications == null && currentlyAssignedLicenses != null)
                    {
                        currentModifications = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                        foreach (Office365.O365UserLicense licenses in currentlyAssignedLicenses)
                        {
                            // SKU part numbers are matched ignoring case here, and only the first
                            // matching license supplies the current service states.
                            if (String.Equals(licenses.SkuPartNumber, license.Sku.SkuPartNumber, StringComparison.OrdinalIgnoreCase))
                            {
                                foreach (AdmO365Service service in licenses.Services)
                                {
                                    currentModifications[service.ServiceName] = service.Enabled;
                                }
                                break;
                            }
                        }
                    }

                    if (currentModifications != null && currentModifications.TryGetValue(modifiedService.ServiceName, out enabled))
                    {
                        modifiedService.Enabled = enabled;
                    }
                }
            }
        }
    }
}
