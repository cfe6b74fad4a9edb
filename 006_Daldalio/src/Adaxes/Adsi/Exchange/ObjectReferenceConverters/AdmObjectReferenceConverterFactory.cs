using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters
{
    /// <summary>
    /// Encapsulates implementation of IAdmObjectReferenceConverter which depends on Exchange api version.
    /// </summary>
    internal abstract class AdmObjectReferenceConverterFactory : IAdmObjectReferenceConverterFactory
    {
        public abstract IAdmObjectReferenceConverter CreateObjectReferenceProvider(TargetObjectExchangeOperation operation);

        public abstract IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(TargetObjectExchangeOperation operation);

        /// <summary>
        /// Implements IAdmObjectReferenceConverter interface.
        /// Concrete subclasses should provide input for object references by calling <see cref="AddApiSpecificObjectId(string)"/> method,
        /// and after calling <see cref="ConvertAllToObjectReferences"/> object references might be obtained by calling
        /// <see cref="TryGetObjectReference"/> method.
        /// </summary>
        protected abstract class AdmObjectReferenceConverter : IAdmObjectReferenceConverter
        {
            #region IAdmObjectReferenceConverter members
            
            /// <summary>
            /// Gets the ids of the unresolved references.
            /// </summary>
            /// <returns>Ids of the unresolved references.</returns>
            protected List<string> GetUnresolvedNames()
            {
                // The capacity is an upper bound, because at most every entry can be unresolved.
                var ids = new List<string>(ResolvingMap.Count);
                
                foreach (var kvp in ResolvingMap)
                {
                    // A null value marks an id that was added but not yet resolved by
                    // ConvertAllToObjectReferences.
                    if (kvp.Value == null)
                    {
                        ids.Add(kvp.Key);
                    }
                }

                return ids;
            }

            public abstract void ConvertAllToObjectReferences();

            public abstract string ConvertObjectReferenceToForwardingAddressApiSpecificId(AdmObjectReference objectReference, out bool isExternalAddress);

            /// <summary>
            /// Adds Exchange specific object id. Should be used if Object Ids are held like collection of object ids.
            /// After object ids are resolved <see cref="TryGetObjectReference"/> might be used to retrieve the reference.
            /// </summary>
            /// <param name="objectId">Object id</param>
            public void AddApiSpecificObjectId(string objectId)
            {
                // Adding an id twice keeps a single entry, so an existing resolved value is not
                // reset to null.
                if (!resolvingMap.ContainsKey(objectId))
                {
                    resolvingMap.Add(objectId, null);
                }
            }

            /// <summary>
            /// Gets the resolved value of the AdmObjectReference.
            /// </summary>
            /// <param name="objectId">The object identifier.</param>
            /// <param name="objectReference">The <see cref="AdmObjectReference"/> out parameter.</param>
            /// <returns>True if value was resolved otherwise false.</returns>
            public bool TryGetObjectReference(string objectId, out AdmObjectReference objectReference)
            {
                if(!resolvingMap.TryGetValue(objectId, out objectReference))
                {
                    return false;
                }

                // An id that was added but is still unresolved is stored as null and reports
                // false, the same as an id never added.
                return objectReference != null;
            }

            public virtual string ConvertToApiSpecificObjectId(AdmObjectReference objectReference, ConversionType type)
            {
                if(objectReference == null)
                {
                    return null;
                }
                // The order sets which identifier wins: a DN first, then a worldwide ADS path,
                // SID, GUID, and finally an unknown id. Null is returned when none is set.
                if(!string.IsNullOrEmpty(objectReference.ObjectDN))
                {
                    return AdmObjectReference.ExtractObjectDN(objectReference);
                }
                if(objectReference.SearchResult != null && objectReference.SearchResult.AdsPath.PathType == AdsPathType.DN)
                {
                    return objectReference.SearchResult.AdsPath.DN;
                }
                if(!string.IsNullOrEmpty(objectReference.ObjectSid))
                {
                    return objectReference.ObjectSid;
                }
                if(!string.IsNullOrEmpty(objectReference.ObjectGuid))
                {
                    return objectReference.ObjectGuid;
                }
                if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
                {
                    return objectReference.UnknownObjectId;
                }
                return null;
            }

            /// <summary>
            /// Resolves proper object reference by the specified forwarding smtp address.
            /// </summary>
            /// <param name="emailAddress">Forwarding email address (external only).</param>
            /// <returns>The resolved <see cref="AdmObjectReference"/>.</returns>
            public AdmObjectReference ConvertForwardingSmtpAddressToObjectReference(string emailAddress)
            {
                var prefix = $"{"smtp"}{':'}";

                // The length check leaves a bare "smtp:" unchanged instead of reducing it to an
                // empty address. The prefix match ignores case, so "SMTP:" is stripped as well.
                if(emailAddress.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && emailAddress.Length > prefix.Length)
                {
                    emailAddress = emailAddress.Substring(prefix.Length);
                }

                var findResult = FindObjectsByEmail(emailAddress);

                if(findResult != null)
                {
                    // When several related objects survive the checks, the on-premises object is
                    // preferred, then the Azure AD object, then the linked mailbox.
                    if(findResult.OnPremiseObj != null)
                    {
                        return AdmObjectReference.CreateFromGuid(findResult.OnPremiseObj.ObjectInfo.ObjectGuid);
                    }

                    if(findResult.AzureADObj != null)
                    {
                        return AdmObjectReference.CreateFromGuid(findResult.AzureADObj.ObjectInfo.ObjectGuid);
                    }

                    if(findResult.OnPremisesLinkedMailbox != null)
                    {
                        return AdmObjectReference.CreateFromGuid(findResult.OnPremisesLinkedMailbox.ObjectInfo.ObjectGuid);
                    }
                }

                // otherwise - a custom object with unknown guid and external email
                var id = new AdmObjectReferenceCustomId("ExternalSmtpAddress", emailAddress);
                var cOref = AdmObjectReference.CreateFromCustomId(id.ToString());
                // The synthetic search result gives the external contact a display name and a mail
                // value, because no directory object backs it.
                cOref.SearchResult = new AdmSearchResult();

                cOref.SearchResult.AddEx("displayName", Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, emailAddress);
                cOref.SearchResult.AddEx("mail", Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, emailAddress);

                return cOref;
            }

            #endregion

            #region Protected members
            /// <summary>
            /// Map between api specific ObjectId and resolved IAdmObjectReference object.
            /// After <see cref="ConvertAllToObjectReferences"/>  method is called every resolved object reference should be added to this map
            /// via <see cref="AddApiSpecificObjectId(string)"/>.
            /// </summary>
            protected internal Dictionary<string, AdmObjectReference> ResolvingMap
            {
                get { return resolvingMap; }
            }

            protected static bool IsLegacyExchangeDNLike(string str)
            {
                if(string.IsNullOrEmpty(str))
                {
                    return false;
                }
                // A legacyExchangeDN starts with "/o=". Null or empty input returns false.
                return str.StartsWith(legacyExchangeDNPrefix, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Gets the object's email address.
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            protected static string GetObjectEmailAddress(IAdmObject obj)
            {
                var proxyAddresses = obj.GetAttributeValues<string>("proxyAddresses");

                if(proxyAddresses != null)
                {
                    // The uppercase "SMTP:" prefix marks the primary address, so an ordinal,
                    // case-sensitive match takes it before any other address or the mail
                    // attribute.
                    var prefix = $"{"smtp".ToUpperInvariant()}{':'}";

                    foreach(var address in proxyAddresses)
                    {
                        if(address.StartsWith(prefix, StringComparison.Ordinal) && address.Length > prefix.Length)
                        {
                            return address.Substring(prefix.Length);
                        }
                    }
                }

                //external address
                var email = obj.GetAttributeValue<string>("mail");

                if(!string.IsNullOrEmpty(email))
                {
                    return email;
                }

                if(proxyAddresses != null)
                {
                    // This is a second pass for lowercase "smtp:" secondary addresses. It is
                    // reached only when there is no primary proxy address and mail is empty, and
                    // the first match in stored order wins.
                    var prefix = $"{"smtp"}{':'}";

                    foreach(var address in proxyAddresses)
                    {
                        // The length check skips a bare "smtp:" entry, so an empty address is
                        // never returned.
                        if(address.StartsWith(prefix, StringComparison.Ordinal) && address.Length > prefix.Length)
                        {
                            return address.Substring(prefix.Length);
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Attempts to find objects by a specified email. Only ones with the specified email returned.
            /// </summary>
            /// <remarks>
            /// This method is supposed to be called in cases where the email can't match multiple objects (for example,
            /// during forwardingSmtp resolution).
            /// </remarks>
            /// <param name="email">Email.</param>
            /// <returns>Internal object descriptors.</returns>
            protected static EmailAddressFindResult FindObjectsByEmail(string email)
            {
                // A single OR query matches either the mail attribute or an "smtp:" proxy address.
                // Directory matching of proxy values is expected to ignore case, so this also
                // finds primary "SMTP:" entries.
                var searchResult = InterForestQueries.FindObjects(
                    new Criteria(new CompoundCriteriaItem
                    {
                        Items =
                        {
                            SimpleCriteriaItem.CreateEqual("mail", email),
                            SimpleCriteriaItem.CreateEqual("proxyAddresses", $"{"smtp"}{':'}{email}")
                        },
                        LogicalOperator = LogicalOperator.Or
                    }, "*"),
                    false, 
                    "objectGuid", 
                    "objectClass",
                    "adm-DirectoryType",
                    "objectSid",
                    "msExchMasterAccountSid");

                // The result is created only on the first hit, so null here means nothing matched,
                // and callers treat that as an external address.
                EmailAddressFindResult result = null;

                // check for multiple matching objects in every domain
                foreach(AdmSearchResult res in searchResult)
                {
                    if (result == null)
                    {
                        result = new EmailAddressFindResult();
                    }

                    var obj = AdmObjectBinder.BindToObject(res);

                    if(obj.DirectoryType == Directory.DirectoryType.AzureAD)     // Azure object
                    {
                        // A second object of the same kind makes the email ambiguous, and null
                        // drops every match rather than picking one.
                        if(result.AzureADObj != null)
                        {
                            return null;
                        }

                        result.AzureADObj = obj;
                    }
                    else if(StringComparer.OrdinalIgnoreCase.Equals("adm-LinkedMailbox", AdsiHelper.GetObjectClassName(obj)))
                    {
                        // Linked mailboxes are kept apart from other on-premises objects so that a
                        // user and its linked mailbox sharing one address are not taken as a
                        // conflict.
                        if(result.OnPremisesLinkedMailbox != null)
                        {
                            return null;
                        }

                        result.OnPremisesLinkedMailbox = obj;
                    }
                    else
                    {
                        // Any other on-premises object counts as the same kind, so two of them
                        // sharing this email make the result ambiguous.
                        if(result.OnPremiseObj != null)
                        {
                            return null;
                        }

                        result.OnPremiseObj = obj;
                    }
                }

                if (result == null)
                {
                    return null;
                }

                // An Azure AD object found together with an on-premises object is accepted only
                // when it is the synchronized copy of that object. Otherwise the address is
                // ambiguous.
                if (result.AzureADObj != null)
                {
                    //check whether Azure Ad object has a partner
                    if (result.OnPremiseObj == null && result.OnPremisesLinkedMailbox == null)
                    {
                        return result;
                    }

                    // Without a known on-premises sync source the Azure AD object cannot be tied
                    // to its partner, so the match is rejected.
                    var onPremSource = result.AzureADObj.GetOnPremiseSyncSource();

                    if (onPremSource == null)
                    {
                        return null;
                    }

                    // The on-premises object must be the very object the Azure AD object syncs
                    // from, compared by GUID.
                    if (result.OnPremiseObj != null && result.OnPremiseObj.ObjectInfo.ObjectGuid != onPremSource.ObjectInfo.ObjectGuid)
                    {
                        return null;
                    }

                    if (result.OnPremisesLinkedMailbox != null)
                    {
                        // A linked mailbox belongs to the Azure AD object only when its
                        // msExchMasterAccountSid equals the objectSid of the Azure AD object's
                        // on-premises source.
                        var partnerSid = onPremSource.GetSidAttributeValue("objectSid");
                        var linedMailboxMasterSid = result.OnPremisesLinkedMailbox.GetSidAttributeValue("msExchMasterAccountSid");
                        // A missing SID on either side is treated as a mismatch, not as a match.
                        if (partnerSid == null || linedMailboxMasterSid == null || !partnerSid.Equals(linedMailboxMasterSid))
                        {
                            return null;
                        }
                    }

                    return result;
                }

                //check whether On-prem object has a matching linked mailbox
                if (result.OnPremiseObj != null && result.OnPremisesLinkedMailbox != null)
                {
                    var onPremObjSid = result.OnPremiseObj.GetSidAttributeValue("objectSid");
                    var linedMailboxMasterSid = result.OnPremisesLinkedMailbox.GetSidAttributeValue("msExchMasterAccountSid");
                    if (onPremObjSid == null || linedMailboxMasterSid == null || !onPremObjSid.Equals(linedMailboxMasterSid))
                    {
                        return null;
                    }
                }

                return result;
            }
            #endregion

            #region Private fields
            private const string legacyExchangeDNPrefix = "/o=";

            /// <summary>
            /// Keys ignore case, so ids that differ only in case share one entry and one resolved
            /// reference.
            /// </summary>
            private readonly Dictionary<string, AdmObjectReference> resolvingMap = new Dictionary<string, AdmObjectReference>(StringComparer.OrdinalIgnoreCase);            
 
            #endregion
        }

        /// <summary>
        /// Represents a result of a search by a specific email.
        /// </summary>
        protected class EmailAddressFindResult
        {
            public IAdmObject OnPremiseObj { get; set; }
            public IAdmObject OnPremisesLinkedMailbox { get; set; }
            public IAdmObject AzureADObj { get; set; }
        }
    }
}
