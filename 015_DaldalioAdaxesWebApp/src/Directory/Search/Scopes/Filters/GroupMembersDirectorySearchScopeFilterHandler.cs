/*
 * Shared base for handlers whose filter is a GroupMemberTypesDirectorySearchScopeFilter. It
 * creates no domain DNS setter and provides a static builder that ORs one LDAP clause per selected
 * object type. The builder visits the types in a fixed order and includes a type only if its flag
 * is set, or no flag is set, and the context reports that type as readable. When no type
 * qualifies, it returns a filter that matches nothing.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	public abstract class GroupMembersDirectorySearchScopeFilterHandler<T> :
		DirectorySearchScopeFilterHandler<T>
		where T : GroupMemberTypesDirectorySearchScopeFilter
	{
		protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(
			T filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
		{
			return null;
		}

		protected static string BuildGroupMemberTypesFilter(
			GroupMemberTypesDirectorySearchScopeFilter filter,
			IBuildLdapFilterContext context)
		{
			if (filter == null)
				throw new ArgumentNullException("filter");

			if (context == null)
				throw new ArgumentNullException("context");

			// anyType records whether any clause was appended, so the bare "(|)" is never
			// returned.
			bool all = filter.IsEmpty();
			bool anyType = false;

			var resultFilter = new StringBuilder();
			resultFilter.Append("(|");

			if ((filter.EnabledUsersOnly || filter.DisabledUsersOnly || all) && context.IsObjectTypeReadable("user"))
			{
				string additionalFilter = null;
				// The account state narrows users only when exactly one of the two user flags is
				// set. For example, DisabledUsersOnly alone ANDs the user clause with the
				// userAccountControl bit-2 match. With both flags set, or in the all case, users
				// in any state are included.
				if (!filter.EnabledUsersOnly && filter.DisabledUsersOnly)
				{
					additionalFilter = FilterBuilder.CreateBitAndMatch("userAccountControl", 2); // With ACCOUNTDISABLE
				}
				if (filter.EnabledUsersOnly && !filter.DisabledUsersOnly)
				{
					additionalFilter = FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("userAccountControl", 2)); // Without ACCOUNTDISABLE
				}
				if (!string.IsNullOrEmpty(additionalFilter))
				{
					resultFilter.Append(FilterBuilder.CreateAnded(
						"(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))",
						additionalFilter));
				}
				else
				{
					resultFilter.Append("(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))))");
				}
				anyType = true;
			}

			// Each remaining type adds FilterBuilder's object type filter under the same rule: its
			// flag is set or all is true, and the type is readable.
			if ((filter.GroupsOnly || all) && context.IsObjectTypeReadable("group"))
			{
				resultFilter.Append(FilterBuilder.CreateObjectTypeFilter("group"));
				anyType = true;
			}

			if ((filter.ContactsOnly || all) && context.IsObjectTypeReadable("contact"))
			{
				resultFilter.Append(FilterBuilder.CreateObjectTypeFilter("contact"));
				anyType = true;
			}

			if ((filter.ComputersOnly || all) && context.IsObjectTypeReadable("computer"))
			{
				resultFilter.Append(FilterBuilder.CreateObjectTypeFilter("computer"));
				anyType = true;
			}

			if ((filter.LinkedMailboxesOnly || all) && context.IsObjectTypeReadable("adm-LinkedMailbox"))
			{
				resultFilter.Append(FilterBuilder.CreateObjectTypeFilter("adm-LinkedMailbox"));
				anyType = true;
			}

			if ((filter.RoomMailboxesOnly || all) && context.IsObjectTypeReadable("adm-RoomMailbox"))
			{
				resultFilter.Append(FilterBuilder.CreateObjectTypeFilter("adm-RoomMailbox"));
				anyType = true;
			}

			if ((filter.EquipmentMailboxesOnly || all) && context.IsObjectTypeReadable("adm-EquipmentMailbox"))
			{
				resultFilter.Append(FilterBuilder.CreateObjectTypeFilter("adm-EquipmentMailbox"));
				anyType = true;
			}

			resultFilter.Append(")");

			if (anyType)
				return resultFilter.ToString();

			// RootDSE will not return for any filter by design, so this clause will let it not interfere with the result set
			return FilterBuilder.CreateNegation("(objectClass=*)");
		}
	}
}
