/*
 * Maps Microsoft Graph Group objects onto backend directory objects and back. A lazily built
 * singleton registers one property info per group attribute, with the backend attribute name each
 * one uses, plus the member and owner relationships. The nested classes handle the cases that a
 * plain one-to-one copy cannot cover. GroupTypes folds the Graph groupTypes, mailEnabled and
 * securityEnabled fields into a single group-type code. Visibility converts between strings and
 * integers. The on-premises SID handler clears related attributes when the SID is empty. The
 * external-senders and owners handlers remove their Azure attribute name from
 * adm-SyncPendingProperties once a value has been stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
    internal class GroupPropertyBinder : AzureADPropertyBinder<Group>
    {
        /// <summary>
        /// Lazy builds the binder and its property tables only once, on the first read of Instance.
        /// </summary>
        static readonly Lazy<GroupPropertyBinder> instance = new Lazy<GroupPropertyBinder>(CreateInstance);

        GroupPropertyBinder(AzureADPropertyInfo[] properties, IAzureADRelationshipInfo[] relationships)
            : base(properties, relationships)
        {
        }

        public static GroupPropertyBinder Instance => instance.Value;

        static GroupPropertyBinder CreateInstance()
        {
            // Each entry pairs a Group property selector with the backend attribute name it maps
            // to; most are copied as-is, while the specialized infos convert values.
            var properties = new AzureADPropertyInfo[]
            {
                new AllowExternalSendersPropertyInfo(),
                new SimpleAzureADPropertyInfo<bool?>(obj => obj.AutoSubscribeNewMembers, "autoSubscribeNewMembers"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.Classification, "classification"),
                new DateTimeAzureADPropertyInfo(obj => obj.CreatedDateTime, "adm-AzureWhenCreated"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.Description, "description"),
                new DisplayNameAzureADPropertyInfo(user => user.DisplayName),
                new DateTimeAzureADPropertyInfo(obj => obj.ExpirationDateTime, "expirationDateTime"),
                new GroupTypesPropertyInfo(),
                new SimpleAzureADPropertyInfo<bool?>(obj => obj.HideFromAddressLists, "msExchHideFromAddressLists"),
                new SimpleAzureADPropertyInfo<bool?>(obj => obj.HideFromOutlookClients, "hideFromOutlookClients"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.Mail, "mail"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.MailNickname, "mailNickname"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.PreferredDataLocation, "msDS-preferredDataLocation"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.PreferredLanguage, "preferredLanguage"),
                new MultiValuedAzureADPropertyInfo<string>(obj => obj.ProxyAddresses, "proxyAddresses"),
                new DateTimeAzureADPropertyInfo(obj => obj.RenewedDateTime, "renewedDateTime"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.Theme, "theme"),
                new VisibilityPropertyInfo(),
                new OnPremisesDomainPropertyInfo(obj => obj.OnPremisesDomainName),
                new OnPremisesSecurityIdentifierPropertyInfo(),
                new SimpleAzureADPropertyInfo<bool?>(obj => obj.OnPremisesSyncEnabled, "onPremisesSyncEnabled", true),
                new DateTimeAzureADPropertyInfo(user => user.OnPremisesLastSyncDateTime, "onPremisesLastSyncDateTime"),
                new SimpleAzureADPropertyInfo<string>(obj => obj.MembershipRule, "adm-AzureMembershipRule"),
                new SimpleAzureADPropertyInfo<bool?>(obj => obj.IsAssignableToRole, "isAssignableToRole"),
            };
            // Members map to "member" and owners to "adm-AzureManagedBy"; the owners info also
            // clears a pending-sync marker after it saves.
            var relationships = new IAzureADRelationshipInfo[]
            {
                new AzureADMultiValuedRelationshipInfo(obj => obj.Members, "member"),
                new OwnersRelationshipInfo(),
            };

            return new GroupPropertyBinder(properties, relationships);
        }

        #region Properties

        /// <summary>
        /// One info spans three Graph properties and three backend attributes, because the backend
        /// group type is derived from groupTypes together with securityEnabled and mailEnabled.
        /// </summary>
        class GroupTypesPropertyInfo : AzureADPropertyInfo
        {
            /// <summary>
            /// Win32 error code thrown whenever code tries to append or delete individual values of
            /// these attributes.
            /// </summary>
            const int illegalModOperationError = 8311;

            readonly string groupTypesName;
            readonly string mailEnabledName;
            readonly string securityEnabledName;

            public GroupTypesPropertyInfo()
            {
                groupTypesName = AzureADExtensions.ExtractPropertyName<Group>(obj => obj.GroupTypes);
                mailEnabledName = AzureADExtensions.ExtractPropertyName<Group>(obj => obj.MailEnabled);
                securityEnabledName = AzureADExtensions.ExtractPropertyName<Group>(obj => obj.SecurityEnabled);
            }

            public override IList<string> AzureADPropertyNames => new[] { groupTypesName, mailEnabledName, securityEnabledName };

            public override IList<string> BackendPropertyNames => new[] { "adm-AzureGroupType", "adm-AzureDynamicMembership", "adm-AzureSecurityEnabled" };

            /// <summary>
            /// Copying reads all three Graph fields at once, so a single call keeps the derived
            /// backend attributes consistent with one another.
            /// </summary>
            public override void CopyToBackendObject(Group obj, IDictionary<string, IList<string>> relativePaths, IAdmObject backendObj)
            {
                SetValuesToBackendObject(backendObj, obj.GroupTypes, obj.SecurityEnabled, obj.MailEnabled);
            }

            /// <summary>
            /// Dispatches on the backend attribute name, compared without regard to case.
            /// Unrecognized names are ignored, and each handled branch returns at once.
            /// </summary>
            public override void SetAdsiValue(Group obj, string adsiPropertyName, IReadOnlyCollection<object> values)
            {
                if (String.Equals(adsiPropertyName, "adm-AzureDynamicMembership", StringComparison.OrdinalIgnoreCase))
                {
                    // A non-empty value whose first element is true adds the "DynamicMembership"
                    // entry; false, null or empty removes it. The "Unified" entry is left
                    // untouched.
                    if (!values.IsNullOrEmpty() && (bool)values.ElementAt(0))
                        AddGroupType(obj, "DynamicMembership");
                    else
                        RemoveGroupType(obj, "DynamicMembership");
                    return;
                }

                if (String.Equals(adsiPropertyName, "adm-AzureSecurityEnabled", StringComparison.OrdinalIgnoreCase))
                {
                    bool securityEnabled = !values.IsNullOrEmpty() && (bool)values.ElementAt(0);
                    obj.SecurityEnabled = securityEnabled;
                    return;
                }

                if (String.Equals(adsiPropertyName, "adm-AzureGroupType", StringComparison.OrdinalIgnoreCase))
                {
                    // An empty value is treated as Unknown; otherwise the first element is unboxed
                    // as an int and cast to the enum.
                    switch (values.IsNullOrEmpty() ? AzureADGroupType.Unknown : (AzureADGroupType)(int)values.ElementAt(0))
                    {
                        // Microsoft 365 adds "Unified" and sets mail on; SecurityEnabled is set to
                        // false only when it is still null, so an existing true is kept.
                        case AzureADGroupType.Microsoft365:
                            AddGroupType(obj, "Unified");
                            obj.MailEnabled = true;
                            if (obj.SecurityEnabled == null)
                                obj.SecurityEnabled = false;
                            break;
                        // The other types remove "Unified" and set both flags explicitly, for
                        // example Distribution gives security false and mail true.
                        case AzureADGroupType.MailEnabledSecurity:
                            RemoveGroupType(obj, "Unified");
                            obj.SecurityEnabled = true;
                            obj.MailEnabled = true;
                            break;
                        case AzureADGroupType.Security:
                            RemoveGroupType(obj, "Unified");
                            obj.SecurityEnabled = true;
                            obj.MailEnabled = false;
                            break;
                        case AzureADGroupType.Distribution:
                            RemoveGroupType(obj, "Unified");
                            obj.SecurityEnabled = false;
                            obj.MailEnabled = true;
                            break;
                        case AzureADGroupType.Unknown:
                            RemoveGroupType(obj, "Unified");
                            obj.SecurityEnabled = false;
                            obj.MailEnabled = false;
                            break;
                    }
                    return;
                }
            }

            /// <summary>
            /// Only whole-value replacement through SetAdsiValue is accepted; appending values
            /// always throws the illegal-modification COM error, and so does DeleteAdsiValues.
            /// </summary>
            public override bool AppendAdsiValues(Group obj, string adsiPropertyName, IReadOnlyCollection<object> values)
            {
                throw new ComExceptionBuilder(ComHresult.FromWin32(illegalModOperationError), null).CreateException();
            }

            public override bool DeleteAdsiValues(Group obj, string adsiPropertyName, IReadOnlyCollection<object> values)
            {
                throw new ComExceptionBuilder(ComHresult.FromWin32(illegalModOperationError), null).CreateException();
            }

            static void AddGroupType(Group group, string groupType)
            {
                // A null list is replaced by a new one, which is assigned back only when the entry
                // was actually missing, so no duplicate entry is added.
                var groupTypes = group.GroupTypes ?? new List<string>();
                if (!groupTypes.Contains(groupType, StringComparer.OrdinalIgnoreCase))
                {
                    groupTypes.Add(groupType);
                    group.GroupTypes = groupTypes;
                }
            }

            static void RemoveGroupType(Group group, string groupType)
            {
                var groupTypes = group.GroupTypes;
                if (groupTypes == null)
                    return;

                // Only the first case-insensitive match is removed, and the list is assigned back
                // only when a match was found.
                int i = groupTypes.FindIndex(x => x.Equals(groupType, StringComparison.OrdinalIgnoreCase));
                if (i >= 0)
                {
                    groupTypes.RemoveAt(i);
                    group.GroupTypes = groupTypes;
                }
            }

            /// <summary>
            /// Derives the backend attributes from the Graph fields. Example: groupTypes
            /// ["Unified","DynamicMembership"] with securityEnabled true gives dynamic membership
            /// true, group type Microsoft365 (Unified wins over the flags),
            /// adm-AzureSecurityEnabled true and the Microsoft365 recipient details. With
            /// groupTypes null, securityEnabled true and mailEnabled null, the result is Security,
            /// with recipient details cleared.
            /// </summary>
            static void SetValuesToBackendObject(IAdmObject backendObj, IEnumerable<string> groupTypes, bool? securityEnabled, bool? mailEnabled)
            {
                bool isUnifiedType = false;
                bool isDymamicMembership = false;

                // Other groupTypes entries are ignored, and the "Unified" and "DynamicMembership"
                // checks do not depend on case.
                if (groupTypes != null)
                {
                    foreach (string type in groupTypes)
                    {
                        if (StringComparer.OrdinalIgnoreCase.Equals(type, "Unified"))
                        {
                            isUnifiedType = true;
                        }
                        else if (StringComparer.OrdinalIgnoreCase.Equals(type, "DynamicMembership"))
                        {
                            isDymamicMembership = true;
                        }
                    }
                }

                // Absence is written as null rather than false, which clears the backend
                // attribute.
                if (isDymamicMembership)
                    backendObj.Put("adm-AzureDynamicMembership", true);
                else
                    backendObj.Put("adm-AzureDynamicMembership", null);

                AzureADGroupType groupType;

                // The checks run in priority order, Unified, then security, then mail. Null flags
                // count as false, so Unknown results only when neither flag is true and "Unified"
                // is absent.
                if (isUnifiedType)
                    groupType = AzureADGroupType.Microsoft365;
                else if (securityEnabled == true)
                    groupType = mailEnabled == true ? AzureADGroupType.MailEnabledSecurity : AzureADGroupType.Security;
                else if (mailEnabled == true)
                    groupType = AzureADGroupType.Distribution;
                else
                    groupType = AzureADGroupType.Unknown;
                    
                backendObj.Put("adm-AzureGroupType", (int)groupType);
                
                // A null securityEnabled leaves the existing backend value in place instead of
                // clearing it.
                if (securityEnabled != null)
                    backendObj.Put("adm-AzureSecurityEnabled", securityEnabled.Value);

                // Security and Unknown have no recipient details value, so
                // msExchRecipientTypeDetails is cleared for them.
                var recipientTypeDetails = GetRecipientTypeDetails(groupType);
                if (recipientTypeDetails != null)
                    backendObj.Put("msExchRecipientTypeDetails", recipientTypeDetails.Value);
                else
                    backendObj.Put("msExchRecipientTypeDetails", null);
            }

            /// <summary>
            /// Returns the recipient type details number stored for Microsoft365, Distribution and
            /// MailEnabledSecurity, and null for any other type.
            /// </summary>
            static long? GetRecipientTypeDetails(AzureADGroupType groupType)
            {
                switch(groupType)
                {
                    case AzureADGroupType.Microsoft365:
                        return 1099511627776L;
                    case AzureADGroupType.Distribution:
                        return 256L;
                    case AzureADGroupType.MailEnabledSecurity:
                        return 1024L;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Stores the Graph visibility string as an integer in the backend: "Public" is 2,
        /// "Private" is 1 and "Hiddenmembership" is 3, matched without regard to case.
        /// </summary>
        class VisibilityPropertyInfo : SimpleAzureADPropertyInfo<string>
        {
            const int propertyNotSupportedHresult = unchecked((int)0x80005008);

            public VisibilityPropertyInfo()
                : base(group => group.Visibility, "visibility")
            {
            }

            protected override object ConvertToAdsiValue(string value)
            {
                if (value == null)
                    return null;

                var comparer = StringComparer.OrdinalIgnoreCase;
                if (comparer.Equals(value, "Public"))
                    return 2;
                if (comparer.Equals(value, "Private"))
                    return 1;
                if (comparer.Equals(value, "Hiddenmembership"))
                    return 3;
                // Any other non-null string is stored as 0, while null stays null.
                return 0;
            }

            /// <summary>
            /// Only the first value is read. An int of 1, 2 or 3 maps back to its string, and
            /// anything else, including 0 or a null collection, throws the property-not-supported
            /// COM error.
            /// </summary>
            protected override string ConvertToAzureValue(IReadOnlyCollection<object> values)
            {   
                object value = values == null ? null : values.ElementAt(0);
                if (value is int)
                {
                    var visibility = (int)value;
                    switch (visibility)
                    {
                        case 2:
                            return "Public";
                        case 1:
                            return "Private";
                        case 3:
                            return "Hiddenmembership";
                    }
                }
                throw new ComExceptionBuilder(propertyNotSupportedHresult, null).CreateException();
            }
        }

        /// <summary>
        /// An empty SID does not reach the base handler; instead three on-premises attributes are
        /// cleared together, so stale domain and GUID values do not outlive the SID.
        /// </summary>
        class OnPremisesSecurityIdentifierPropertyInfo : OnPremisesSecurityIdentifierPropertyInfoBase
        {
            public OnPremisesSecurityIdentifierPropertyInfo()
                : base(group => group.OnPremisesSecurityIdentifier)
            {
            }

            protected override void SetValueToBackendObject(object azureADValue, IAdmObject backendObj)
            {
                if (String.IsNullOrEmpty((string)azureADValue))
                {
                    backendObj.Put("onPremisesSecurityIdentifier", null);
                    backendObj.Put("onPremisesDomainName", null);
                    backendObj.Put("onPremisesObjectGuid", null);
                }
                else
                {
                    base.SetValueToBackendObject(azureADValue, backendObj);
                }
            }
        }


        /// <summary>
        /// After the normal copy, this handler drops the allowExternalSenders entry from the
        /// object's list of properties pending sync.
        /// </summary>
        class AllowExternalSendersPropertyInfo : SimpleAzureADPropertyInfo<bool?>
        {
            public AllowExternalSendersPropertyInfo()
                : base(obj => obj.AllowExternalSenders, "allowExternalSenders")
            {
            }

            protected override void CopyToBackendObject(Group obj, IList<string> relativePaths, IAdmObject backendObj)
            {
                base.CopyToBackendObject(obj, relativePaths, backendObj);

                // The pending list holds Azure attribute names, so the backend name is first
                // translated through AzureADAttributeMap.
                string azureAttribute = AzureADAttributeMap.FromBackendAttribute("allowExternalSenders");
                // Only a bound backend object is checked. The removal is queued through
                // AddPropertyValueChange rather than written directly.
                if (backendObj.ObjectInfo.Bound && backendObj.Compare("adm-SyncPendingProperties", azureAttribute))
                {
                    AddPropertyValueChange(backendObj, "adm-SyncPendingProperties", ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, azureAttribute);
                }
            }
        }

        /// <summary>
        /// Owners are saved to "adm-AzureManagedBy"; once they are saved, the matching pending-sync
        /// entry is cleared.
        /// </summary>
        class OwnersRelationshipInfo : AzureADMultiValuedRelationshipInfo
        {
            public OwnersRelationshipInfo()
                : base(group => group.Owners, "adm-AzureManagedBy")
            {
            }

            /// <summary>
            /// The base save runs first, so the marker is cleared only after the relationship
            /// itself has been stored.
            /// </summary>
            protected override void AfterSaveToBackendObject(Group azureADObj, IAdmObject backendObj)
            {
                base.AfterSaveToBackendObject(azureADObj, backendObj);

                string azureAttribute = AzureADAttributeMap.FromBackendAttribute(BackendPropertyName);
                if (backendObj.Compare("adm-SyncPendingProperties", azureAttribute))
                {
                    // Unlike the external-senders handler, this handler deletes the value and
                    // commits it at once with SetInfoEx, limited to the adm-SyncPendingProperties
                    // attribute.
                    backendObj.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE, "adm-SyncPendingProperties", new[] { azureAttribute });
                    backendObj.SetInfoEx(new[] { "adm-SyncPendingProperties" });
                }
            }
        }
        #endregion
    }
}
