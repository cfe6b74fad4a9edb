/*
 * Builds LDAP filter strings that select the groups a given directory object could be added to.
 * The choice depends on the object's kind and, for groups, on the group scope and on whether the
 * context domain is in mixed mode. BuildSearchFilters sends control to one private builder. That
 * builder sets some of the three inherited properties Filter, CurrentDomainFilter and
 * CurrentForestFilter and leaves the others untouched. The pieces it combines, such as
 * AllGroupsFilterPart, SecurityGroupsFilterPart and LocalGroupsFilterPart, come from the base
 * class and are joined in LDAP prefix notation. When the target is a group, that group's own DN is
 * also excluded.
 */
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
    /// <summary>
    /// This class is used to build the special filters for group's "Possible Parent Groups" tab
    /// </summary>
    public class PossibleParentGroupsFilterBuilder : PossibleMembershipFilterBuilder
    {
        /// <summary>
        /// May be null. BuildSearchFilters handles null before it reads any member.
        /// </summary>
        private DirectoryObjectDto directoryObject;

        /// <summary>
        /// Initializes a new instance of the PossibleParentGroupsFilterBuilder class.
        /// </summary>
        /// <param name="directoryObject">The directory object for which the filters will be built</param>
        /// <param name="contextDomain">The context domain</param>
        public PossibleParentGroupsFilterBuilder(DirectoryObjectDto directoryObject, ManagedDomain contextDomain)
            : base(contextDomain)
        {
            this.directoryObject = directoryObject;
        }

        /// <summary>
        /// Builds filters for Group->Possible Parent Groups tab
        /// </summary>
        public override void BuildSearchFilters()
        {
            // With no object, only Filter is set, to all groups. The domain and forest filters are
            // left as they are.
            if (directoryObject == null)
            {
                this.Filter = AllGroupsFilterPart;
            }
            else if (directoryObject is DirectoryGroupDto)
            {
                var group = (DirectoryGroupDto) directoryObject;
                BuildFiltersForGroup(group);
            }
            else
            {
                BuildFiltersForObject();
            }
        }

        private void BuildFiltersForGroup(DirectoryGroupDto directoryGroup)
        {
            if (directoryGroup.GroupScope == DirectoryGroupScope.Global)
            {
                BuildFiltersForGlobalGroup();
            }
            else if (directoryGroup.GroupScope == DirectoryGroupScope.Local)
            {
                BuildFiltersForLocalGroup();
            }
            else if (directoryGroup.GroupScope == DirectoryGroupScope.Universal)
            {
                BuildFiltersForUniversalGroup();
            }
            else // unknown scope
            {
                this.Filter = AllGroupsFilterPart;
            }

            // This runs after every scope branch, including the unknown-scope fallback, so a group
            // is never offered as its own parent.
            AddObjectExclusion(new DNDirectoryObjectKey(directoryGroup.DN));
        }

        private void BuildFiltersForGlobalGroup()
        {
            // isNative holds the result of IsContextDomainInMixedMode. Both if statements below
            // test this value, so their true branches are the mixed-mode path, which matches the
            // inline comment.
            bool isNative = IsContextDomainInMixedMode();

            if (isNative)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("(|");

                // mixed mode :: non-security groups or local security groups
                sb.Append("(&");
                sb.Append("(!" + SecurityGroupsFilterPart + ")");
                sb.Append(AllGroupsFilterPart);
                sb.Append(")");
                sb.Append("(&");
                sb.Append(SecurityGroupsFilterPart);
                sb.Append(LocalGroupsFilterPart);
                sb.Append(")");

                sb.Append(")");
                // With S, A and L for the security, all-groups and local-groups parts, the result
                // is (|(&(!S)A)(&SL)).
                this.CurrentDomainFilter = sb.ToString();
            }
            else
            {
                this.CurrentDomainFilter = AllGroupsFilterPart;
            }

            // Filter is local groups on both paths. Only the false path also sets
            // CurrentForestFilter, to a bit-OR match on groupType with mask 12.
            if (isNative)
            {
                this.Filter = LocalGroupsFilterPart;
            }
            else
            {
                this.CurrentForestFilter = FilterBuilder.CreateBitORMatch("groupType", 12);
                this.Filter = LocalGroupsFilterPart;
            }
        }

        private void BuildFiltersForLocalGroup()
        {
            // Only Filter is set here. CurrentDomainFilter and CurrentForestFilter are left
            // untouched in both modes.
            if (IsContextDomainInMixedMode())
            {
                // mixed mode :: non-security local groups
                StringBuilder sb = new StringBuilder();
                sb.Append("(&");
                sb.Append("(!");
                sb.Append(SecurityGroupsFilterPart);
                sb.Append(")");
                sb.Append(LocalGroupsFilterPart);
                sb.Append(")");
                this.Filter = sb.ToString();
            }
            else
            {
                // native mode :: local groups except builtin ones
                StringBuilder sb = new StringBuilder();
                sb.Append("(&");
                sb.Append(ExcludeBuiltinGroupsFilterPart);
                sb.Append(LocalGroupsFilterPart);
                sb.Append(")");
                this.Filter = sb.ToString();
            }
        }

        private void BuildFiltersForUniversalGroup()
        {
            // Mixed mode sets only CurrentDomainFilter. Otherwise both the domain and forest
            // filters get the same groupType bit-OR match with mask 12.
            if (IsContextDomainInMixedMode())
            {
                // non-security local/universal groups & local security groups
                StringBuilder sb = new StringBuilder();
                sb.Append("(|");

                sb.Append("(&");
                sb.Append("(!" + SecurityGroupsFilterPart + ")");
                sb.Append(FilterBuilder.CreateBitORMatch("groupType", 12));
                sb.Append(")");

                sb.Append("(&");
                sb.Append(SecurityGroupsFilterPart);
                sb.Append(LocalGroupsFilterPart);
                sb.Append(")");
                sb.Append(")");
                this.CurrentDomainFilter = sb.ToString();
            }
            else
            {
                this.CurrentDomainFilter = FilterBuilder.CreateBitORMatch("groupType", 12);
                this.CurrentForestFilter = FilterBuilder.CreateBitORMatch("groupType", 12);
            }           

            // Filter is local groups whatever the mode.
            this.Filter = LocalGroupsFilterPart;
        }

        private void BuildFiltersForObject()
        {
            // Any non-group object may join any group of the current domain.
            this.CurrentDomainFilter = AllGroupsFilterPart;

            // A Group type code reaches this point only when the object is not a
            // DirectoryGroupDto.
            if ((directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.User)
               || (directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.Contact)
               || (directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.Computer)
               || (directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.Group))
            {
                ADS_GROUP_TYPE_ENUM localOrUniversalFlags = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
                // The matching rule OID is the one for bitwise OR, so a forest group matches if
                // either the domain-local or the universal flag is set in groupType.
                this.CurrentForestFilter = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804", ((int)localOrUniversalFlags).ToString(CultureInfo.InvariantCulture));

                ADS_GROUP_TYPE_ENUM localFlag = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;
                this.Filter = FilterBuilder.CreateExtensible("groupType", "1.2.840.113556.1.4.804", ((int)localFlag).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // Other object types get every group in the forest, and Filter is left unset.
                this.CurrentForestFilter = AllGroupsFilterPart;
            }
        }
    }
}
