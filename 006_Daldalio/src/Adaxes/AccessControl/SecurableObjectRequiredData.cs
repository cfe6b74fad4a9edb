/*
 * Works out which attributes and security-descriptor parts a search must load to evaluate given
 * rights, and checks whether a search result already holds them. GetForRights asks a cached lookup
 * which special trustees appear in roles granting any of the rights: owner, manager, secretary,
 * assistant, creator owner and creator group. It then adds the attributes and owner or group flags
 * that those trustees need. The cache maps each rights mask to those trustees, is built lazily
 * from the role cache, and is emptied whenever the role cache reloads.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Search;


namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Instances come only from GetForRights and are not changed afterwards, though Properties
    /// hands out the list itself.
    /// </summary>
    internal class SecurableObjectRequiredData
    {
        /// <summary>
        /// One bit per trustee kind, so one value can combine several kinds.
        /// </summary>
        [Flags]
        enum WellKnownPrincipals
        {
            None = 0,
            Owner = 1 << 0,
            Manager = 1 << 1,
            Secretary = 1 << 2,
            Assistant = 1 << 3,
            CreatorOwner = 1 << 4,
            CreatorGroup = 1 << 5,
        }


        readonly List<string> properties;
        /// <summary>
        /// Zero means no security-descriptor part is required.
        /// </summary>
        readonly ADS_SECURITY_INFO_ENUM securityDescriptorInfo;


        private SecurableObjectRequiredData(List<string> properties, ADS_SECURITY_INFO_ENUM securityDescriptorInfo)
        {
            this.properties = properties;
            this.securityDescriptorInfo = securityDescriptorInfo;
        }


        public List<string> Properties { get { return properties; } }
        public ADS_SECURITY_INFO_ENUM SecurityDescriptorInfo { get { return securityDescriptorInfo; } }


        public static SecurableObjectRequiredData GetForRights(ADS_RIGHTS_ENUM desiredRights)
        {
            // A role counts when any of its permissions shares at least one bit with
            // desiredRights.
            var wellKnownPrincipals = principalCache.Value.GetPrincipals(desiredRights);

            var properties = new List<string>();

            // These three are always requested; CreateFromSearchResult needs the class and the DN
            // before it will build an object.
            properties.Add("distinguishedName");
            properties.Add("objectClass");
            properties.Add("objectSid");

            if ((wellKnownPrincipals & WellKnownPrincipals.Owner) != 0)
            {
                // request values of 'managedBy' and 'adm-ManagedByList' not only
                // because we need them to determine if the principal account is
                // owner, but also to determine some other extended rights.
                properties.Add("managedBy");
                properties.Add("adm-ManagedByList");
            }

            if ((wellKnownPrincipals & WellKnownPrincipals.Manager) != 0)
            {
                properties.Add("manager");
            }

            if ((wellKnownPrincipals & WellKnownPrincipals.Secretary) != 0)
            {
                properties.Add("secretary");
            }

            if ((wellKnownPrincipals & WellKnownPrincipals.Assistant) != 0)
            {
                properties.Add("assistant");
            }

            // The owner is needed for creator-owner trustees and for READ_CONTROL or WRITE_DAC;
            // the group is needed only for creator-group trustees and WRITE_DAC. Example:
            // WRITE_DAC alone, with no special trustees, yields just the three base attributes and
            // OWNER|GROUP; READ_CONTROL alone yields OWNER.
            ADS_SECURITY_INFO_ENUM sdInfoEnum = 0;

            if ((wellKnownPrincipals & WellKnownPrincipals.CreatorOwner) != 0 ||
                (desiredRights & ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL) != 0 ||
                (desiredRights & ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC) != 0)
            {
                sdInfoEnum |= ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_OWNER;
            }

            if ((wellKnownPrincipals & WellKnownPrincipals.CreatorGroup) != 0 ||
                (desiredRights & ADS_RIGHTS_ENUM.ADS_RIGHT_WRITE_DAC) != 0)
            {
                sdInfoEnum |= ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_GROUP;
            }


            return new SecurableObjectRequiredData(properties, sdInfoEnum);
        }


        /// <summary>
        /// Returns false as soon as any listed property is missing. When descriptor parts are
        /// required, the descriptor must be present and non-null, with a non-null owner and group
        /// for each requested part; otherwise the result is true.
        /// </summary>
        public bool DoesSearchResultContainAllRequiredData(IAdmSearchResult searchResult)
        {
            foreach (string property in properties)
            {
                if (!searchResult.ContainsProperty(property))
                {
                    return false;
                }
            }


            if (securityDescriptorInfo != 0)
            {
                if (!searchResult.ContainsProperty("ntSecurityDescriptor"))
                {
                    return false;
                }

                var sdBytes = (byte[])AdmSearchResult.ExtractValue(searchResult, "ntSecurityDescriptor");
                if (sdBytes == null)
                {
                    return false;
                }

                var desiredSD = new System.Security.AccessControl.RawSecurityDescriptor(sdBytes, 0);

                // even when we request owner or group in searchParameters.SecurityMasks
                // these bits are not always reflecting the actual security descriptor. this is not
                // "our" bug - we just pass through the control flag to AD and it ignores it under
                // certain conditions.

                if ((securityDescriptorInfo & ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_OWNER) != 0)
                {
                    if (desiredSD.Owner == null)
                    {
                        return false;
                    }
                }

                if ((securityDescriptorInfo & ADS_SECURITY_INFO_ENUM.ADS_SECURITY_INFO_GROUP) != 0)
                {
                    if (desiredSD.Group == null)
                    {
                        return false;
                    }
                }
            }


            return true;
        }


        /// <summary>
        /// Lazy&lt;T&gt; with its default constructor creates one shared cache on first use, and
        /// concurrent first callers get the same instance.
        /// </summary>
        static readonly Lazy<WellKnownPrincipalsCache> principalCache = new Lazy<WellKnownPrincipalsCache>();
        class WellKnownPrincipalsCache
        {
            /// <summary>
            /// Keyed by the exact rights mask, so different masks with overlapping bits are
            /// computed separately; every access locks the map itself.
            /// </summary>
            readonly Dictionary<ADS_RIGHTS_ENUM, WellKnownPrincipals> map = new Dictionary<ADS_RIGHTS_ENUM, WellKnownPrincipals>();


            public WellKnownPrincipalsCache()
            {
                // The subscription ties clearing the map to role reloads for as long as the cache
                // exists.
                RolesCache.Instance.Reloaded += RolesCache_Reloaded;
            }


            public WellKnownPrincipals GetPrincipals(ADS_RIGHTS_ENUM rights)
            {
                WellKnownPrincipals principals;

                lock (map)
                {
                    if (map.TryGetValue(rights, out principals))
                    {
                        return principals;
                    }
                }


                // The lock is released while roles are scanned, so concurrent callers with the
                // same mask may each compute a value and store it; a later store overwrites an
                // earlier one.
                principals = GetPrincipalsInRolesWithRights(rights);


                lock (map)
                {
                    map[rights] = principals;
                }


                return principals;
            }


            /// <summary>
            /// Scans every role. A role contributes only if one of its permissions overlaps rights,
            /// and then each assignment whose trustee matches a special SID sets the matching bit;
            /// other trustees are ignored.
            /// </summary>
            static WellKnownPrincipals GetPrincipalsInRolesWithRights(ADS_RIGHTS_ENUM rights)
            {
                var principals = WellKnownPrincipals.None;


                var roles = RolesCache.Instance.Roles;
                foreach (var role in roles)
                {
                    bool hasPermissionWithNeededRights = false;

                    foreach (var permission in role.Permissions)
                    {
                        // Any overlap qualifies; for example, rights of WRITE_DAC|READ_CONTROL
                        // match a permission that grants only READ_CONTROL.
                        if ((permission.AccessMask & rights) != 0)
                        {
                            hasPermissionWithNeededRights = true;
                            break;
                        }
                    }


                    if (hasPermissionWithNeededRights)
                    {
                        foreach (var assignment in role.Assignments)
                        {
                            // Because of the else-if chain, each assignment sets at most one bit.
                            if (assignment.TrusteeSid.Equals(Sid.OwnerSid))
                            {
                                principals |= WellKnownPrincipals.Owner;
                            }
                            else if (assignment.TrusteeSid.Equals(Sid.ManagerSid))
                            {
                                principals |= WellKnownPrincipals.Manager;
                            }
                            else if (assignment.TrusteeSid.Equals(Sid.SecretarySid))
                            {
                                principals |= WellKnownPrincipals.Secretary;
                            }
                            else if (assignment.TrusteeSid.Equals(Sid.AssistantSid))
                            {
                                principals |= WellKnownPrincipals.Assistant;
                            }
                            else if (assignment.TrusteeSid.IsWellKnown(WellKnownSidType.CreatorOwnerSid))
                            {
                                principals |= WellKnownPrincipals.CreatorOwner;
                            }
                            else if (assignment.TrusteeSid.IsWellKnown(WellKnownSidType.CreatorGroupSid))
                            {
                                principals |= WellKnownPrincipals.CreatorGroup;
                            }
                        }
                    }
                }

                return principals;
            }


            void RolesCache_Reloaded(object sender, EventArgs e)
            {
                lock (map)
                {
                    // Clearing makes the next GetPrincipals call for each mask rescan the reloaded
                    // roles.
                    map.Clear();
                }
            }
        }
    }
}
