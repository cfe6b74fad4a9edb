/*
 * Translates between directory object references and the identifiers that Exchange Online
 * PowerShell commands use, for one tenant-bound organization and credential. The factory creates
 * two converters that share a base class. ConvertToApiSpecificObjectId binds the referenced
 * object, checks that it belongs to the organization's tenant, restamps stale Exchange properties
 * and returns the Exchange object id. ConvertAllToObjectReferences goes the other way for the
 * pending names in ResolvingMap: it queries Exchange through GetExchangeObjectCommandExecutor,
 * which ORs filter clauses from a pluggable filter builder and shrinks the page when the filter is
 * rejected. It then maps the Exchange GUIDs it finds to directory objects through extending
 * objects that carry adm-O365ExchangeObjectId, and gives Exchange-only leftovers synthetic search
 * results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Text;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    /// <summary>
    /// Hands out converters bound to one organization and credential. The four collaborators are
    /// shared by every converter it creates, so each converter gets its own organization and
    /// credential but the same executor factory, fetcher, stamper and tenant manager.
    /// </summary>
    internal class O365AdmObjectReferenceConverterFactory : AdmObjectReferenceConverterFactory
    {
        private IPowerShellCommandExecutorFactory commandExecutorFactory;
        private IExtendingObjectFetcher extendingObjectFetcher;
        private IO365ExchangePropertiesStamper propertiesStamper;
        private IO365TenantManager tenantManager;
        /// <summary>
        /// Wires the process-wide PowerShell executor factory and tenant manager, plus a fresh
        /// fetcher and stamper per factory instance.
        /// </summary>
        public O365AdmObjectReferenceConverterFactory()
            :
            this(O365ExchangePowerShellCommandExecutorFactory.Singleton,
            new ExtendingObjectFetcher(),
            new O365ExchangePropertiesStamper(),
            O365TenantManager.Instance)
        {
        }

        /// <summary>
        /// Injection constructor. Arguments are stored as given without null checks, so a null
        /// collaborator only fails later when a converter first uses it.
        /// </summary>
        public O365AdmObjectReferenceConverterFactory(
            IPowerShellCommandExecutorFactory commandExecutorFactory,
            IExtendingObjectFetcher extendingObjectFetcher,
            IO365ExchangePropertiesStamper propertiesStamper,
            IO365TenantManager tenantManager)
        {
            this.commandExecutorFactory = commandExecutorFactory;
            this.extendingObjectFetcher = extendingObjectFetcher;
            this.propertiesStamper = propertiesStamper;
            this.tenantManager = tenantManager;
        }

        /// <summary>
        /// Returns a new recipient converter on every call. It resolves names or GUIDs of Exchange
        /// recipients, and its forward conversion rejects objects that are not recipients.
        /// </summary>
        public override IAdmObjectReferenceConverter CreateObjectReferenceProvider(ExchangeOrganization organization, NetworkCredential credential)
        {
            return new O365RecipientIdConverter(
                this.commandExecutorFactory,
                this.extendingObjectFetcher,
                this.propertiesStamper,
                this.tenantManager,
                organization,
                credential);
        }

        /// <summary>
        /// Returns a new principal converter on every call. It resolves well-known accounts, SIDs,
        /// user principal names and names of users or groups, and its forward conversion accepts
        /// any object that has an Exchange id.
        /// </summary>
        public override IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(ExchangeOrganization organization, NetworkCredential credential)
        {
            return new O365PrincipalIdNameConverter(
                this.commandExecutorFactory,
                this.extendingObjectFetcher,
                this.propertiesStamper,
                this.tenantManager,
                organization,
                credential);
        }

        /// <summary>
        /// Holds the forward conversion logic shared by both converters and exposes the
        /// collaborators to the reverse conversion in subclasses.
        /// </summary>
        private abstract class O365AdmObjectReferenceConverterBase : AdmObjectReferenceConverter
        {
            private IPowerShellCommandExecutorFactory commandExecutorFactory;
            private IExtendingObjectFetcher extendingObjectFetcher;
            /// <summary>
            /// Typed as the general organization, but ConvertToApiSpecificObjectId casts it to
            /// O365ExchangeOrganization, so only that subtype works for references that need
            /// binding.
            /// </summary>
            private ExchangeOrganization organization;
            private NetworkCredential credential;
            private IO365ExchangePropertiesStamper propertiesStamper;
            private IO365TenantManager tenantManager;

            protected O365AdmObjectReferenceConverterBase(
                IPowerShellCommandExecutorFactory commandExecutorFactory,
                IExtendingObjectFetcher extendingObjectFetcher,
                IO365ExchangePropertiesStamper propertiesStamper,
                IO365TenantManager tenantManager,
                ExchangeOrganization organization,
                NetworkCredential credential)
            {
                this.commandExecutorFactory = commandExecutorFactory;
                this.extendingObjectFetcher = extendingObjectFetcher;
                this.propertiesStamper = propertiesStamper;
                this.tenantManager = tenantManager;
                this.organization = organization;
                this.credential = credential;
            }

            /// <summary>
            /// Checks run in a fixed order, and the first that applies wins. A null reference gives
            /// null. Configuration references go to the base implementation. A non-empty
            /// UnknownObjectId is passed through verbatim. A well-known SID is returned as its SID
            /// string without touching the directory. Every other reference is bound and turned
            /// into the Exchange object id, or it throws.
            /// </summary>
            public override string ConvertToApiSpecificObjectId(AdmObjectReference objectReference)
            {
                if (objectReference == null)
                {
                    return null;
                }

                if (objectReference is AdmExchangeConfigurationObjectReference)
                {
                    return base.ConvertToApiSpecificObjectId(objectReference);
                }

                if (!String.IsNullOrEmpty(objectReference.UnknownObjectId))
                {
                    return objectReference.UnknownObjectId;
                }

                if (!String.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    // Only well-known SIDs return early. Any other SID falls through and is used
                    // later by BindToObject when no search result, DN or GUID is present.
                    Sid objectSid = new Sid(objectReference.ObjectSid);
                    if (WellKnownSecurityPrincipalInfo.IsWellKnown(objectSid))
                    {
                        return objectReference.ObjectSid;
                    }
                }

                // The cast comes after the early returns, so null, configuration, custom-id and
                // well-known-SID references work whatever the organization type. From here on, a
                // non-O365 organization raises InvalidCastException.
                O365ExchangeOrganization organization = (O365ExchangeOrganization)this.organization;

                // Null here means the reference carried none of search result, DN, GUID or SID,
                // and the caller gets null rather than an error.
                IAdmObject referencedObject = BindToObject(objectReference);
                if (referencedObject == null)
                {
                    return null;
                }

                // The object must belong to exactly the tenant this converter was created for. No
                // associated tenant is treated the same as a different tenant.
                O365Tenant associatedTenant = this.tenantManager.GetAssociatedTenant(referencedObject);
                if (associatedTenant == null || associatedTenant.Id != organization.Tenant.Id)
                {
                    string message = String.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorObjectNotAssociatedWithTenantTemplate,
                        ObjectNameHelper.GetObjectNameForErrorMessage(referencedObject),
                        organization.Tenant.Name);

                    // Raised as a COM-style directory error whose HRESULT is built from a Win32
                    // code, so callers that inspect HRESULTs see the same code for both failures
                    // in this method.
                    throw new DirectoryComException(message, Interop.ComHresult.FromWin32(8245));
                }

                // Snapshot of the Exchange-related properties already stored on the object. It may
                // be stale, which the next check handles.
                O365StampingProperties stampingProperties = new O365StampingProperties(referencedObject);

                // Restamps when the stored data came from another tenant, lacks the Exchange id or
                // recipient type, or marks the object as not a recipient. The reload is needed
                // because the checks and the returned id below read the snapshot, not the object.
                if (stampingProperties.LastKnownAssociatedTenantId != organization.Tenant.Id ||
                    stampingProperties.ExchangeObjectId == null ||
                    stampingProperties.RecipientType == null ||
                    stampingProperties.RecipientType == O365RecipientType.NotRecipient)
                {
                    this.propertiesStamper.StampProperties(referencedObject, organization.Tenant);
                    stampingProperties.Load(referencedObject);
                }

                // Still no Exchange id after stamping means Exchange Online has no counterpart for
                // the object.
                if (stampingProperties.ExchangeObjectId == null)
                {
                    string message = String.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorObjectNotFoundInO365Template,
                        ObjectNameHelper.GetObjectNameForErrorMessage(referencedObject));

                    throw new DirectoryComException(message, Interop.ComHresult.FromWin32(8245));
                }
                else
                {
                    // Subclass hook that runs on the refreshed properties. The recipient converter
                    // throws here for non-recipients, while the principal converter keeps the
                    // no-op.
                    ValidateAdmObjectReference(referencedObject, stampingProperties);

                    // The stored id is formatted with the default format under the invariant
                    // culture, so the result does not vary with the thread's culture.
                    return stampingProperties.ExchangeObjectId.Value.ToString(String.Empty, CultureInfo.InvariantCulture);
                }
            }

            protected IPowerShellCommandExecutorFactory CommandExecutorFactory
            {
                get
                {
                    return this.commandExecutorFactory;
                }
            }

            protected IExtendingObjectFetcher ExtendingObjectFetcher
            {
                get
                {
                    return this.extendingObjectFetcher;
                }
            }

            protected ExchangeOrganization Organization
            {
                get
                {
                    return this.organization;
                }
            }

            protected NetworkCredential Credential
            {
                get
                {
                    return this.credential;
                }
            }

            /// <summary>
            /// No-op by default. It is called only on the success path of
            /// ConvertToApiSpecificObjectId, after restamping, so overrides see current recipient
            /// data.
            /// </summary>
            protected virtual void ValidateAdmObjectReference(
                IAdmObject referencedObject,
                O365StampingProperties referencedObjectStampingProperties)
            {
            }

            /// <summary>
            /// Adds UPN and mail only when the value is non-empty and the property is not already
            /// present, so earlier values win. For example, a search result whose mail already came
            /// from the recipient's PrimarySmtpAddress keeps it, and the user's WindowsEmailAddress
            /// is ignored.
            /// </summary>
            protected static void PopulateUserSpecificProperties(AdmSearchResult searchResult, UserPropertySet user)
            {
                if (!String.IsNullOrEmpty(user.UserPrincipalName) && !searchResult.Properties.Contains("userPrincipalName"))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("userPrincipalName", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.UserPrincipalName));
                }

                if (!String.IsNullOrEmpty(user.WindowsEmailAddress) && !searchResult.Properties.Contains("mail"))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("mail", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.WindowsEmailAddress));
                }
            }

            /// <summary>
            /// Picks one binding key by priority: an attached search result, then DN, then GUID,
            /// then SID. A reference carrying both a DN and a GUID is therefore bound by DN, and
            /// the GUID is ignored.
            /// </summary>
            private static IAdmObject BindToObject(AdmObjectReference objectReference)
            {
                if (objectReference.SearchResult != null)
                {
                    return AdmObjectBinder.BindToObject(objectReference.SearchResult, null, false);
                }

                AdsPath path;
                if (!String.IsNullOrEmpty(objectReference.ObjectDN))
                {
                    path = new AdsPath(null, objectReference.ObjectDN);
                }
                else if (!String.IsNullOrEmpty(objectReference.ObjectGuid))
                {
                    path = new AdsPath(new Guid(objectReference.ObjectGuid));
                }
                else if (!String.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    // Binds by SID only when neither DN nor GUID is available.
                    path = new AdsPath("Adaxes", null, new Sid(objectReference.ObjectSid));
                }
                else
                {
                    return null;
                }

                return AdmObjectBinder.BindToObject(path, null, false, null);
            }
        }

        /// <summary>
        /// Resolves recipient names or GUIDs to references. It prefers a real directory object
        /// found through its extending object, then a user query for user-type recipients, and
        /// falls back to a synthetic search result.
        /// </summary>
        private class O365RecipientIdConverter : O365AdmObjectReferenceConverterBase
        {
            public O365RecipientIdConverter(
                IPowerShellCommandExecutorFactory commandExecutorFactory,
                IExtendingObjectFetcher extendingObjectFetcher,
                IO365ExchangePropertiesStamper propertiesStamper,
                IO365TenantManager tenantManager,
                ExchangeOrganization organization,
                NetworkCredential credential)
                : base(commandExecutorFactory, extendingObjectFetcher, propertiesStamper, tenantManager, organization, credential)
            {
            }

            /// <summary>
            /// Makes one recipient query for all pending names, then one extending-object search
            /// for all found GUIDs. Each stage removes what it resolved from the map, so the next
            /// stage handles only leftovers. Names matching no recipient are left untouched.
            /// </summary>
            public override void ConvertAllToObjectReferences()
            {
                List<string> unresolvedNames = GetUnresolvedNames();
                if (unresolvedNames.Count == 0)
                {
                    return;
                }

                // Dictionary with all recipients found on Exchange online
                // K - Guid from o365 exchange, V - recipient found
                Dictionary<Guid, ReducedRecipientPropertySet> o365Guid2RecipientMap;
                // The PowerShell session lives only for the recipient query. The map is filled
                // inside the block, so the session is disposed before the directory searches
                // start.
                using (IPowerShellCommandExecutor powerShellExecutor = CommandExecutorFactory.CreateExecutor(Organization, Credential))
                {
                    GetExchangeObjectCommandExecutor<GetRecipientCommand, ReducedRecipientPropertySet> getRecipientsExecutor =
                        new GetExchangeObjectCommandExecutor<GetRecipientCommand, ReducedRecipientPropertySet>(
                        unresolvedNames,
                        new NameOrGuidFilterBuilder(),
                        powerShellExecutor);

                    IList<ReducedRecipientPropertySet> resolvedRecipientList = getRecipientsExecutor.Execute();
                    o365Guid2RecipientMap = new Dictionary<Guid, ReducedRecipientPropertySet>(resolvedRecipientList.Count);
                    foreach (ReducedRecipientPropertySet resolvedRecipient in resolvedRecipientList)
                    {
                        // Assigns through the indexer, so a recipient matched twice (for example
                        // by name and by GUID) overwrites itself instead of throwing as Add would.
                        o365Guid2RecipientMap[resolvedRecipient.Guid] = resolvedRecipient;
                    }
                }

                // Exchange found nothing, so every name stays as it was in ResolvingMap.
                if (o365Guid2RecipientMap.Count == 0)
                {
                    return;
                }

                // Trying to find ad object for this 'O365 recipient Guid'
                string filter = FilterBuilder.CreateOrred("adm-O365ExchangeObjectId", o365Guid2RecipientMap.Keys);
                // One OR filter over all found Exchange GUIDs, loading only the two attributes
                // needed to pair each Exchange GUID with the directory object it extends.
                IEnumerable<AdmSearchResult> extendingObjects = this.ExtendingObjectFetcher.FetchExtendingObjects(
                    filter, new[] { "adm-O365ExchangeObjectId", "adm-ExtendingObjectGuid" });

                foreach (AdmSearchResult searchResult in extendingObjects)
                {
                    // Extending objects lacking either attribute cannot be paired and are skipped.
                    // The Guid constructor requires both values to be 16-byte arrays.
                    if (!searchResult.Properties.Contains("adm-ExtendingObjectGuid"))
                    {
                        continue;
                    }

                    Guid objectGuid = new Guid((byte[])searchResult.Properties["adm-ExtendingObjectGuid"].Value);
                    if (!searchResult.Properties.Contains("adm-O365ExchangeObjectId"))
                    {
                        continue;
                    }

                    Guid recipientGuid = new Guid((byte[])searchResult.Properties["adm-O365ExchangeObjectId"].Value);

                    // The entry is removed once used, so if several extending objects carry the
                    // same Exchange id, only the first one encountered resolves the recipient.
                    if (o365Guid2RecipientMap.TryGetValue(recipientGuid, out var recipient))
                    {
                        SetResolvedObjectReference(recipient, AdmObjectReference.CreateFromGuid(objectGuid));
                        // Removing the entry keeps recipients that already have a directory object
                        // out of the user query and the synthetic fallback below.
                        o365Guid2RecipientMap.Remove(recipientGuid);
                    }
                }

                if (o365Guid2RecipientMap.Count == 0)
                {
                    return;
                }

                // Runs before the fallback loop so that user-type recipients get UPN and mail from
                // the user query. It removes the users it resolves, leaving only the rest for the
                // loop.
                this.CreateObjectReferencesForNotReplicatedUsers(o365Guid2RecipientMap);

                // Whatever remains has no directory object. It gets a reference made from Exchange
                // data alone: a custom id equal to the recipient name, plus a synthetic search
                // result.
                foreach (var pair in o365Guid2RecipientMap)
                {
                    var sr = CreateSearchResult(pair.Value);
                    SetResolvedObjectReference(pair.Value, sr);
                }
            }

            /// <summary>
            /// After stamping, a null type means the stamper could not classify the object, and
            /// NotRecipient means Exchange knows it but not as a recipient. Both are rejected so
            /// callers never receive an id for a non-recipient.
            /// </summary>
            protected override void ValidateAdmObjectReference(IAdmObject referencedObject, O365StampingProperties referencedObjectStampingProperties)
            {
                base.ValidateAdmObjectReference(referencedObject, referencedObjectStampingProperties);

                if (referencedObjectStampingProperties.RecipientType == null ||
                    referencedObjectStampingProperties.RecipientType == O365RecipientType.NotRecipient)
                {
                    string message = String.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorObjIsNotO365RecipientTemplate,
                        ObjectNameHelper.GetObjectNameForErrorMessage(referencedObject));

                    throw new NotExchangeRecipientException(message);
                }
            }

            // Giving pairs <userGuid, no ad object present> for user object class we are trying to find objects by guids as well
            // There are times when object cannot be replicated to our DC by roaming replication, but we still can create adm-object for it
            private void CreateObjectReferencesForNotReplicatedUsers(Dictionary<Guid, ReducedRecipientPropertySet> o365Guid2RecipientMap)
            {
                // Collects GUIDs in the hyphenated D form, which GuidFilterBuilder inserts into
                // the filter unchanged.
                List<string> possibleGuidNames = new List<string>();

                foreach (var pair in o365Guid2RecipientMap)
                {
                    // Only these three recipient types are queried as users. Other leftovers, such
                    // as groups, contacts or system mailboxes, go straight to the synthetic
                    // fallback.
                    if (pair.Value.RecipientType == RecipientType.MailUser || pair.Value.RecipientType == RecipientType.UserMailbox || pair.Value.RecipientType == RecipientType.User)
                    {
                        possibleGuidNames.Add(pair.Key.ToString("D", CultureInfo.InvariantCulture));
                    }
                }

                if (possibleGuidNames.Count > 0)
                {
                    // Opens a separate PowerShell session, because the one used for the recipient
                    // query was already disposed.
                    using (IPowerShellCommandExecutor powerShellExecutor = CommandExecutorFactory.CreateExecutor(Organization, Credential))
                    {
                        GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet> getUsersExecutor =
                            new GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet>(
                            possibleGuidNames,
                            new GuidFilterBuilder(),
                            powerShellExecutor);

                        IList<UserPropertySet> resolvedUserList = getUsersExecutor.Execute();
                        foreach (var user in resolvedUserList)
                        {
                            // The user is matched by the same Guid key used for the recipient.
                            // Users returned without a matching key are ignored.
                            if (o365Guid2RecipientMap.TryGetValue(user.Guid, out var recipient))
                            {
                                var sr = CreateSearchResult(recipient);
                                // Mail from PrimarySmtpAddress, when present, is already set and
                                // stays. Only a missing mail is filled from WindowsEmailAddress.
                                PopulateUserSpecificProperties(sr, user);
                                SetResolvedObjectReference(recipient, sr);
                                // Removal is safe here because the loop walks the user list, not
                                // the dictionary being modified.
                                o365Guid2RecipientMap.Remove(user.Guid);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds a search result with a server-less path from the recipient's DN and maps the
            /// recipient type to an objectClass. For example, MailUniversalSecurityGroup gives
            /// "group", SystemMailbox gives "user", and any unlisted type gives "top".
            /// </summary>
            private static AdmSearchResult CreateSearchResult(ReducedRecipientPropertySet recipient)
            {
                AdsPath adsPath = new AdsPath(null, recipient.DistinguishedName);
                AdmSearchResult searchResult = new AdmSearchResult(adsPath);

                string objectClass;
                switch (recipient.RecipientType)
                {
                    case RecipientType.User:
                    case RecipientType.UserMailbox:
                    case RecipientType.MailUser:
                    case RecipientType.SystemAttendantMailbox:
                    case RecipientType.SystemMailbox:
                        objectClass = "user";
                        break;

                    case RecipientType.Contact:
                    case RecipientType.MailContact:
                        objectClass = "contact";
                        break;

                    case RecipientType.Group:
                    case RecipientType.MailUniversalDistributionGroup:
                    case RecipientType.MailUniversalSecurityGroup:
                    case RecipientType.MailNonUniversalGroup:
                        objectClass = "group";
                        break;

                    case RecipientType.Computer:
                        objectClass = "computer";
                        break;

                    default:
                        objectClass = "top";
                        break;
                }

                searchResult.Properties.Add(new AdmSearchResultProperty("objectClass", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, objectClass));
                // cn is added from Name unconditionally, while displayName and mail are added only
                // when non-empty.
                searchResult.Properties.Add(new AdmSearchResultProperty("cn", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, recipient.Name));

                if (!String.IsNullOrEmpty(recipient.DisplayName))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("displayName", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, recipient.DisplayName));
                }

                if (!String.IsNullOrEmpty(recipient.PrimarySmtpAddress))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("mail", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, recipient.PrimarySmtpAddress));
                }

                return searchResult;
            }

            /// <summary>
            /// Wraps a synthetic search result in a custom-id reference keyed by the recipient
            /// name, so later binding can use the attached search result.
            /// </summary>
            private void SetResolvedObjectReference(ReducedRecipientPropertySet recipient, AdmSearchResult searchResult)
            {
                AdmObjectReference result = AdmObjectReference.CreateFromCustomId(recipient.Name);
                result.SearchResult = searchResult;
                this.SetResolvedObjectReference(recipient, result);
            }

            /// <summary>
            /// A recipient may have been requested by its name or by its GUID in D or B form, so
            /// all three keys are checked. Only keys already in ResolvingMap are overwritten, and
            /// none is added. For example, a request made with the braced B form is found by the
            /// second GUID check.
            /// </summary>
            private void SetResolvedObjectReference(ReducedRecipientPropertySet recipient, AdmObjectReference objectReference)
            {
                if (ResolvingMap.ContainsKey(recipient.Name))
                {
                    ResolvingMap[recipient.Name] = objectReference;
                }

                string recipientGuid = recipient.Guid.ToString("D", CultureInfo.InvariantCulture);
                if (ResolvingMap.ContainsKey(recipientGuid))
                {
                    ResolvingMap[recipientGuid] = objectReference;
                }

                recipientGuid = recipient.Guid.ToString("B", CultureInfo.InvariantCulture);
                if (ResolvingMap.ContainsKey(recipientGuid))
                {
                    ResolvingMap[recipientGuid] = objectReference;
                }
            }
        }

        /// <summary>
        /// Resolves security principals used in permissions: well-known accounts first, then users,
        /// then groups, each stage working only on what earlier stages left.
        /// </summary>
        private class O365PrincipalIdNameConverter : O365AdmObjectReferenceConverterBase
        {
            public O365PrincipalIdNameConverter(
                IPowerShellCommandExecutorFactory commandExecutorFactory,
                IExtendingObjectFetcher extendingObjectFetcher,
                IO365ExchangePropertiesStamper propertiesStamper,
                IO365TenantManager tenantManager,
                ExchangeOrganization organization,
                NetworkCredential credential)
                : base(commandExecutorFactory, extendingObjectFetcher, propertiesStamper, tenantManager, organization, credential)
            {
            }

            /// <summary>
            /// ResolvingMap is re-read into the list after each stage, so the costly PowerShell
            /// queries run only for names the cheaper stages did not settle. It stops as soon as
            /// nothing is pending.
            /// </summary>
            public override void ConvertAllToObjectReferences()
            {
                List<string> unresolvedNames = GetUnresolvedNames();
                if (unresolvedNames.Count == 0)
                {
                    return;
                }

                ResolveAsWellKnownSids(unresolvedNames);

                unresolvedNames = GetUnresolvedNames();
                if (unresolvedNames.Count == 0)
                {
                    return;
                }

                ResolveAsUsers(unresolvedNames);

                unresolvedNames = GetUnresolvedNames();
                if (unresolvedNames.Count == 0)
                {
                    return;
                }

                ResolveAsGroups(unresolvedNames);
            }

            /// <summary>
            /// Resolves well-known or builtin account names locally into SID references, with no
            /// Exchange or directory query. The backward walk does not change the list; it only
            /// sets map entries.
            /// </summary>
            private void ResolveAsWellKnownSids(List<string> unresolvedNames)
            {
                for (int index = unresolvedNames.Count - 1; index >= 0; --index)
                {
                    string name = unresolvedNames[index];
                    if (AccountNameResolver.IsWellKnownOrBuiltinAccount(name, out Sid wellKnownSid))
                    {
                        this.ResolvingMap[name] = AdmObjectReference.CreateFromSid(wellKnownSid);
                    }
                }
            }

            /// <summary>
            /// Queries users by SID, UPN or name, maps each found Exchange GUID to a directory
            /// principal, and falls back to a synthetic user reference for users with no directory
            /// counterpart.
            /// </summary>
            private void ResolveAsUsers(List<string> unresolvedNames)
            {
                IDictionary<Guid, UserPropertySet> users;

                using (IPowerShellCommandExecutor powerShellExecutor = CommandExecutorFactory.CreateExecutor(Organization, Credential))
                {
                    GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet> getUsersExecutor =
                        new GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet>(
                            unresolvedNames,
                            new PrincipalNameFilterBuilder(canHaveKerberosStyle: true),
                            powerShellExecutor);

                    IList<UserPropertySet> foundsUsers = getUsersExecutor.Execute();
                    users = new Dictionary<Guid, UserPropertySet>(foundsUsers.Count);
                    foreach (UserPropertySet user in foundsUsers)
                    {
                        // Users with an empty GUID cannot be matched to extending objects, so they
                        // are dropped. Their names stay unresolved and pass on to the group stage.
                        if (user.Guid != Guid.Empty)
                        {
                            users[user.Guid] = user;
                        }
                    }
                }

                if (users.Count == 0)
                {
                    return;
                }

                // Trying to map found with Exchange Guid objects to ADM Guid objects
                var resolved = ResolvePrincipals(users.Keys);

                foreach (var resolvedPrincipal in resolved)
                {
                    // A principal whose Exchange GUID is no longer in the dictionary, such as a
                    // second directory object sharing the same Exchange id, is skipped, so the
                    // first match wins.
                    if (users.TryGetValue(resolvedPrincipal.O365ExchangeObjectGuid, out var user))
                    {
                        // Gives a SID reference when the directory search loaded objectSid,
                        // otherwise a GUID reference.
                        AdmObjectReference reference = resolvedPrincipal.ToObjectReference();
                        this.SetObjectReferenceForUser(user, reference);
                        users.Remove(resolvedPrincipal.O365ExchangeObjectGuid);
                    }
                }

                if (users.Count == 0)
                {
                    return;
                }

                // Users with no directory object get a custom id equal to their UPN, with a
                // synthetic search result attached.
                foreach (var orphanedUser in users)
                {
                    var reference = AdmObjectReference.CreateFromCustomId(orphanedUser.Value.UserPrincipalName);
                    reference.SearchResult = CreateSearchResultForUser(orphanedUser.Value);
                    this.SetObjectReferenceForUser(orphanedUser.Value, reference);
                }
            }

            /// <summary>
            /// The user query matched on UPN, SID or name, so the map is updated under whichever of
            /// those keys the caller used. Only existing keys are replaced.
            /// </summary>
            private void SetObjectReferenceForUser(UserPropertySet user, AdmObjectReference objectReference)
            {
                if (this.ResolvingMap.ContainsKey(user.UserPrincipalName))
                {
                    this.ResolvingMap[user.UserPrincipalName] = objectReference;
                }

                if (this.ResolvingMap.ContainsKey(user.Sid))
                {
                    this.ResolvingMap[user.Sid] = objectReference;
                }

                if (this.ResolvingMap.ContainsKey(user.Name))
                {
                    this.ResolvingMap[user.Name] = objectReference;
                }
            }

            /// <summary>
            /// Builds a synthetic user entry: a server-less path from the DN, objectClass "user",
            /// cn from Name, and displayName, UPN and mail only when non-empty.
            /// </summary>
            private static AdmSearchResult CreateSearchResultForUser(UserPropertySet user)
            {
                AdsPath adsPath = new AdsPath(null, user.DistinguishedName);
                AdmSearchResult searchResult = new AdmSearchResult(adsPath);

                searchResult.Properties.Add(new AdmSearchResultProperty("objectClass", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "user"));
                searchResult.Properties.Add(new AdmSearchResultProperty("cn", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.Name));

                if (!String.IsNullOrEmpty(user.DisplayName))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("displayName", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.DisplayName));
                }

                if (!String.IsNullOrEmpty(user.UserPrincipalName) && !searchResult.Properties.Contains("userPrincipalName"))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("userPrincipalName", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.UserPrincipalName));
                }

                if (!String.IsNullOrEmpty(user.WindowsEmailAddress) && !searchResult.Properties.Contains("mail"))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("mail", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, user.WindowsEmailAddress));
                }

                return searchResult;
            }

            /// <summary>
            /// Same flow as ResolveAsUsers, run through a group query. Kerberos-style parsing is
            /// off, so a UPN-shaped name is matched on Name rather than UserPrincipalName.
            /// </summary>
            private void ResolveAsGroups(List<string> unresolvedNames)
            {
                IDictionary<Guid, WindowsGroupPropertySet> groups;
                using (IPowerShellCommandExecutor powerShellExecutor = CommandExecutorFactory.CreateExecutor(Organization, Credential))
                {
                    GetExchangeObjectCommandExecutor<GetGroupCommand, WindowsGroupPropertySet> getGroupsExecutor =
                        new GetExchangeObjectCommandExecutor<GetGroupCommand, WindowsGroupPropertySet>(
                            unresolvedNames,
                            new PrincipalNameFilterBuilder(canHaveKerberosStyle: false),
                            powerShellExecutor);

                    IList<WindowsGroupPropertySet> foundsGroups = getGroupsExecutor.Execute();
                    groups = new Dictionary<Guid, WindowsGroupPropertySet>(foundsGroups.Count);
                    foreach (WindowsGroupPropertySet foundGroup in foundsGroups)
                    {
                        // Groups with an empty GUID are dropped and stay unresolved, since there
                        // is no later stage.
                        if (foundGroup.Guid != Guid.Empty)
                        {
                            groups[foundGroup.Guid] = foundGroup;
                        }
                    }
                }

                if (groups.Count == 0)
                {
                    return;
                }

                // Trying to map found with Exchange Guid objects to ADM Guid objects
                var resolved = ResolvePrincipals(groups.Keys);

                foreach (var resolvedPrincipal in resolved)
                {
                    if (groups.TryGetValue(resolvedPrincipal.O365ExchangeObjectGuid, out var user))
                    {
                        AdmObjectReference reference = resolvedPrincipal.ToObjectReference();
                        this.SetObjectReferenceForGroup(user, reference);
                        groups.Remove(resolvedPrincipal.O365ExchangeObjectGuid);
                    }
                }

                if (groups.Count == 0)
                {
                    return;
                }

                foreach (var orphanedGroup in groups)
                {
                    // Orphaned groups get a custom id equal to the group name, because groups have
                    // no UPN.
                    var reference = AdmObjectReference.CreateFromCustomId(orphanedGroup.Value.Name);
                    reference.SearchResult = CreateSearchResult(orphanedGroup.Value);
                    this.SetObjectReferenceForGroup(orphanedGroup.Value, reference);
                }
            }

            /// <summary>
            /// Group counterpart of the synthetic result: objectClass is always "group", cn comes
            /// from Name, and displayName is added only when non-empty.
            /// </summary>
            private static AdmSearchResult CreateSearchResult(WindowsGroupPropertySet group)
            {
                AdsPath adsPath = new AdsPath(null, group.DistinguishedName);
                AdmSearchResult searchResult = new AdmSearchResult(adsPath);

                searchResult.Properties.Add(new AdmSearchResultProperty("objectClass", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, "group"));
                searchResult.Properties.Add(new AdmSearchResultProperty("cn", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, group.Name));

                if (!String.IsNullOrEmpty(group.DisplayName))
                {
                    searchResult.Properties.Add(new AdmSearchResultProperty("displayName", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, group.DisplayName));
                }

                return searchResult;
            }

            /// <summary>
            /// Groups are matched by SID or name only, mirroring the two filter forms the group
            /// query uses.
            /// </summary>
            private void SetObjectReferenceForGroup(WindowsGroupPropertySet group, AdmObjectReference objectReference)
            {
                if (this.ResolvingMap.ContainsKey(group.Sid))
                {
                    this.ResolvingMap[group.Sid] = objectReference;
                }

                if (this.ResolvingMap.ContainsKey(group.Name))
                {
                    this.ResolvingMap[group.Name] = objectReference;
                }
            }

            /// <summary>
            /// Two directory round trips. First, extending objects pair each Exchange GUID with the
            /// GUID of the directory object they extend. Then a single subtree search loads
            /// objectSid for all those directory objects, so the caller can build SID references.
            /// </summary>
            private ResolvedPrincipal[] ResolvePrincipals(ICollection<Guid> o365ExchangeGuids)
            {
                string filter = FilterBuilder.CreateOrred("adm-O365ExchangeObjectId", o365ExchangeGuids);
                IEnumerable<AdmSearchResult> extendingObjects = this.ExtendingObjectFetcher.FetchExtendingObjects(
                    filter,
                    new[] { "adm-O365ExchangeObjectId", "adm-ExtendingObjectGuid" });

                Dictionary<Guid, ResolvedPrincipal> result = new Dictionary<Guid, ResolvedPrincipal>(o365ExchangeGuids.Count);
                foreach (var sr in extendingObjects)
                {
                    if (!sr.Properties.Contains("adm-ExtendingObjectGuid"))
                    {
                        continue;
                    }

                    var objectGuid = new Guid((byte[])sr.Properties["adm-ExtendingObjectGuid"].Value);

                    // Keyed by directory object GUID, so a second extending object for the same
                    // directory object is ignored, and only its first pairing counts.
                    if (result.ContainsKey(objectGuid))
                    {
                        continue;
                    }

                    if (!sr.Properties.Contains("adm-O365ExchangeObjectId"))
                    {
                        continue;
                    }

                    var o365ExchangeObjectGuid = new Guid((byte[])sr.Properties["adm-O365ExchangeObjectId"].Value);

                    var principal = new ResolvedPrincipal(objectGuid, o365ExchangeObjectGuid);
                    result.Add(objectGuid, principal);
                }

                // Skips the SID search when nothing was paired, which also avoids sending an empty
                // "(|)" filter.
                if (result.Count != 0)
                {
                    // Preload object we have found with object sids
                    StringBuilder builder = new StringBuilder();
                    // Builds an LDAP OR filter with one clause per directory GUID. Two principals
                    // give "(|" followed by the two GUID clauses and ")".
                    builder.Append("(|");
                    foreach (var principal in result)
                    {
                        builder.Append(FilterBuilder.Create(principal.Value.ObjectGuid));
                    }

                    builder.Append(")");
                    DirectorySearcher searcher = new DirectorySearcher(null, false);

                    // Searches the whole subtree under RootDSE of the current backend server with
                    // referrals off, loading only the two attributes needed to match results back
                    // to principals.
                    searcher.SearchParameters.BaseObjectPath = new AdsPath(BackendInfo.Current.Server, "RootDSE");
                    searcher.SearchParameters.Filter = builder.ToString();
                    searcher.SearchParameters.PropertiesToLoad.Add("objectGuid");
                    searcher.SearchParameters.PropertiesToLoad.Add("objectSid");
                    searcher.SearchParameters.ReferralChasing = Interop.Adsi.ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                    searcher.SearchParameters.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
                    searcher.SearchParameters.VirtualRoot = true;

                    foreach (AdmSearchResult sr in searcher)
                    {
                        // Results missing either attribute are skipped, and those principals keep
                        // a null SID.
                        if (!sr.Properties.Contains("objectGuid"))
                        {
                            continue;
                        }

                        var objectGuid = new Guid((byte[])sr.Properties["objectGuid"].Value);
                        if (!sr.Properties.Contains("objectSid"))
                        {
                            continue;
                        }

                        var objectSid = new Sid((byte[])sr.Properties["objectSid"].Value, 0);
                        // Only GUIDs from the first phase receive a SID. A principal the search
                        // did not return keeps a null SID and later yields a GUID reference.
                        if (result.TryGetValue(objectGuid, out var principal))
                        {
                            principal.SetSid(objectSid);
                        }
                    }
                }

                // The array order follows dictionary enumeration. Callers look each principal up
                // by Exchange GUID and do not rely on the order.
                return result.Values.ToArray();
            }

            /// <summary>
            /// Pairs a directory object GUID with its Exchange object GUID, plus the SID if the
            /// directory search supplied one.
            /// </summary>
            private class ResolvedPrincipal
            {
                private Guid objectGuid;
                private Guid o365ExchangeObjectGuid;
                private Sid objectSid;

                public ResolvedPrincipal(Guid objectGuid, Guid o365ExchangeObjectGuid)
                {
                    this.objectGuid = objectGuid;
                    this.o365ExchangeObjectGuid = o365ExchangeObjectGuid;
                }

                public Guid ObjectGuid => this.objectGuid;

                public Guid O365ExchangeObjectGuid => this.o365ExchangeObjectGuid;

                public void SetSid(Sid value)
                {
                    this.objectSid = value;
                }

                /// <summary>
                /// Prefers a SID reference because the converter resolves security principals, and
                /// falls back to the directory GUID when no SID was loaded.
                /// </summary>
                public AdmObjectReference ToObjectReference()
                {
                    if (this.objectSid == null)
                    {
                        return AdmObjectReference.CreateFromGuid(this.objectGuid);
                    }

                    return AdmObjectReference.CreateFromSid(this.objectSid);
                }
            }
        }

        /// <summary>
        /// Runs one Exchange query type with an OR filter over all names, splitting the names into
        /// pages when the server rejects the filter as too large, and gathers every page's objects
        /// into one list.
        /// </summary>
        private class GetExchangeObjectCommandExecutor<TCmd, TObj>
            where TCmd : GetExchangeObjectCommand<TObj>, new()
            where TObj : ADObjectPropertySet, new()
        {
            /// <summary>
            /// Compared by type name because the remote exception arrives serialized, not as a
            /// local type that could be caught.
            /// </summary>
            private const string ADFilterExceptionName = "Microsoft.Exchange.Data.Directory.ADFilterException";
            private IList<string> names;
            private GetExchangeObjectFilterBuilder filterBuilder;
            /// <summary>
            /// Each run appends to this list and Execute returns the same instance, so one executor
            /// instance serves one run.
            /// </summary>
            private List<TObj> result;
            private IPowerShellCommandExecutor commandExecutor;

            public GetExchangeObjectCommandExecutor(IList<string> names, GetExchangeObjectFilterBuilder filterBuilder, IPowerShellCommandExecutor commandExecutor)
            {
                this.names = names;
                this.filterBuilder = filterBuilder;
                this.result = new List<TObj>(this.names.Count);
                this.commandExecutor = commandExecutor;
            }

            /// <summary>
            /// Tries everything in one page first. Only an ADFilterException shrinks the page, to
            /// half plus one, and it is retried from page 0. Any other error, or a failure at a
            /// page size under 5, is rethrown. Starting at 20 names, the size goes 20, 11, 6, 4;
            /// once 11 succeeds, names 0–10 are done and the loop below fetches names 11–19.
            /// </summary>
            public List<TObj> Execute()
            {
                int pageSize = this.names.Count;
                bool executed = false;
                while (!executed)
                {
                    try
                    {
                        this.Execute(0, pageSize);
                        executed = true;
                    }
                    catch (RemoteException ex)
                    {
                        if (!PowerShellHelper.IsOfType(ex.SerializedRemoteException, ADFilterExceptionName) || pageSize < 5)
                        {
                            // A failed attempt adds nothing to the result, because results are
                            // added only after the command returns, so retries do not duplicate
                            // objects.
                            throw;
                        }

                        // Filter was too large
                        pageSize = (pageSize / 2) + 1;
                    }
                }

                if (pageSize < this.names.Count)
                {
                    // Page 0 already succeeded in the retry loop. This loop runs while the page's
                    // start index is below the count; with 20 names and page size 11 it runs once,
                    // for page 1.
                    for (int pageNumber = 1; pageNumber * pageSize < this.names.Count; ++pageNumber)
                    {
                        this.Execute(pageNumber, pageSize);
                    }
                }

                return this.result;
            }

            /// <summary>
            /// Builds and runs one page, joining per-name clauses with " -or ". For names "a" and
            /// "b" with the name builder, the filter is "Name -eq 'a' -or Name -eq 'b'". A start
            /// index past the end does nothing, which also covers an empty name list.
            /// </summary>
            private void Execute(int pageNumber, int pageSize)
            {
                int startIndex = pageNumber * pageSize;
                if (startIndex >= this.names.Count)
                {
                    return;
                }

                TCmd command = new TCmd();
                StringBuilder filterBuilder = new StringBuilder();
                for (int index = 0; index < pageSize; ++index)
                {
                    int itemIndex = startIndex + index;
                    // Stops at the end of the list, so the last page may be shorter than pageSize.
                    if (itemIndex == this.names.Count)
                    {
                        break;
                    }

                    if (index != 0)
                    {
                        filterBuilder.Append(" -or ");
                    }

                    this.filterBuilder.AppendFilter(filterBuilder, this.names[itemIndex]);
                }

                command.Filter = filterBuilder.ToString();
                // A RemoteException thrown here skips the AddRange and propagates to the retry
                // loop in Execute().
                commandExecutor.Execute(command);

                result.AddRange(command.GetResultObjects());
            }
        }

        /// <summary>
        /// Strategy for turning one name into a filter clause. Each implementation must append a
        /// clause that can be joined to others with -or.
        /// </summary>
        private abstract class GetExchangeObjectFilterBuilder
        {
            public abstract void AppendFilter(StringBuilder resultBuilder, string name);
        }

        /// <summary>
        /// Always matches on Name. A name that also parses as a GUID adds a Guid clause in
        /// normalized D form, so braced or hyphenated input matches either way. Leaving the inner
        /// -or unparenthesized is harmless, because the whole filter is a flat OR.
        /// </summary>
        private class NameOrGuidFilterBuilder : GetExchangeObjectFilterBuilder
        {
            public override void AppendFilter(StringBuilder resultBuilder, string name)
            {
                resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Name -eq '{0}'", PowerShellHelper.EncodeString(name));

                // A name that does not parse as a GUID simply gets the Name clause alone. The
                // parse exception is swallowed.
                try
                {
                    var guid = new Guid(name);
                    resultBuilder.Append(" -or ");
                    resultBuilder.AppendFormat(
                        CultureInfo.InvariantCulture,
                        "Guid -eq '{0}'",
                        guid.ToString("D", CultureInfo.InvariantCulture));
                }
                catch (Exception)
                { }
            }
        }

        private class GuidFilterBuilder : GetExchangeObjectFilterBuilder
        {
            public override void AppendFilter(StringBuilder resultBuilder, string name)
            {
                // The name is inserted without encoding. The only caller passes GUIDs already
                // formatted as D-form strings.
                resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Guid -eq '{0}'", name);
            }
        }

        /// <summary>
        /// Chooses the attribute to match from the shape of each name: a SID string matches Sid, a
        /// Kerberos-style principal matches UserPrincipalName when enabled, and anything else
        /// matches Name.
        /// </summary>
        private class PrincipalNameFilterBuilder : GetExchangeObjectFilterBuilder
        {
            private bool canHaveKerberosStyle;

            public PrincipalNameFilterBuilder(bool canHaveKerberosStyle)
            {
                this.canHaveKerberosStyle = canHaveKerberosStyle;
            }

            public override void AppendFilter(StringBuilder resultBuilder, string name)
            {
                // The parsed SID is not used. The filter compares against the name exactly as
                // supplied.
                if (Sid.TryParse(name, out var sid))
                {
                    resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Sid -eq '{0}'", name);
                    return;
                }

                // With Kerberos-style parsing disabled, as for groups, a name such as "x@y" falls
                // through to the Name clause.
                if (canHaveKerberosStyle && PrincipalCracker.TryParse(name, out var cracker) && cracker.Style == PrincipalStyle.KerberosPrincipal)
                {
                    resultBuilder.AppendFormat(
                        CultureInfo.InvariantCulture,
                        "UserPrincipalName -eq '{0}'",
                        PowerShellHelper.EncodeString(name));

                    return;
                }

                resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Name -eq '{0}'", PowerShellHelper.EncodeString(name));
            }
        }
    }
}
