/*
 * Builds the extra LDAP filter for group member searches. A non-empty explicit filter takes
 * priority, and its value references are resolved against the current user through the stored HTTP
 * context. Otherwise the filter is built from the selected object type flags: one OR branch per
 * selected type, with users optionally narrowed by account state.
 */
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Search;

namespace Daldalio.Adaxes.Web.Utils
{
    internal class GroupMemberAdditionalFilterBuilder
    {
        private IHttpContext context;

        public GroupMemberAdditionalFilterBuilder(IHttpContext context)
        {
            this.context = context;
        }

        public string BuildFilter(SearchObjectTypes objectTypes, string ldapFilter)
        {
            if (!string.IsNullOrEmpty(ldapFilter))
            {
                // When ldapFilter is non-empty, objectTypes is ignored completely.
                return ValueReferenceUtils.ResolveOnCurrentUser(ldapFilter, context, true);
            }

            return BuildObjectTypeFilter(objectTypes);
        }

        private static string BuildObjectTypeFilter(SearchObjectTypes objectTypes)
        {
            if (objectTypes == SearchObjectTypes.None)
            {
                // With no types selected, the method returns null instead of a filter string.
                return null;
            }

            var filter = new StringBuilder();

            filter.Append("(|");

            if ((objectTypes & SearchObjectTypes.Groups) != 0)
            {
                filter.Append(FilterBuilder.CreateObjectTypesFilter(new[] { "group" }));
            }

            if ((objectTypes & SearchObjectTypes.Contacts) != 0)
            {
                filter.Append(FilterBuilder.CreateObjectTypesFilter(new[] { "contact" }));
            }

            if ((objectTypes & SearchObjectTypes.Computers) != 0)
            {
                filter.Append(FilterBuilder.CreateObjectTypesFilter(new[] { "computer" }));
            }

            if ((objectTypes & SearchObjectTypes.Users) != 0)
            {
                var sb = FilterBuilder.CreateObjectTypesFilter(new[] { "user" });

                // Bit 2 of userAccountControl is the Active Directory disabled-account flag. Only
                // one of the two state flags narrows the user clause. If both or neither are set,
                // disabledAccounts stays null and every user matches.
                string disabledAccounts = null;
                if ((objectTypes & SearchObjectTypes.UsersDisabled) != 0
                    && (objectTypes & SearchObjectTypes.UsersEnabled) == 0)
                {
                    // Only disabled users are requested, so the bit must be set.
                    disabledAccounts = FilterBuilder.CreateBitAndMatch("userAccountControl", 2);
                }

                if ((objectTypes & SearchObjectTypes.UsersDisabled) == 0
                    && (objectTypes & SearchObjectTypes.UsersEnabled) != 0)
                {
                    // Only enabled users are requested, so the bit-match is negated to require the
                    // bit to be clear.
                    disabledAccounts = FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("userAccountControl", 2));
                }

                if (!string.IsNullOrEmpty(disabledAccounts))
                {
                    filter.Append(FilterBuilder.CombineWithAnd(sb, disabledAccounts));
                }
                else
                {
                    filter.Append(sb);
                }
            }

            filter.Append(")");

            return filter.ToString();
        }
    }
}
