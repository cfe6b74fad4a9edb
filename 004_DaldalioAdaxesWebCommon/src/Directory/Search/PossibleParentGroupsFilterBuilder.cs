/*
 * Builds the LDAP filter strings used to find groups that a given directory object may join,
 * choosing them by the object's kind. For a group, the choice depends on its scope and on whether
 * the context domain is in mixed mode. The result is written into the inherited Filter,
 * CurrentDomainFilter and CurrentForestFilter properties. A branch may leave some of these
 * properties unset.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core;
using System.Globalization;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Provides methods to build a filter to search groups
	/// to which a given directory object may be added.
	/// </summary>
	public class PossibleParentGroupsFilterBuilder : PossibleMembershipFilterBuilder
	{
		/// <summary>
		/// May be null, since the constructor stores it without a check; BuildSearchFilters treats
		/// null as "any group".
		/// </summary>
		private DirectoryObject directoryObject;

		/// <summary>
		/// Initializes a new instance of
		/// the <seealso cref="PossibleParentGroupsFilterBuilder"/> class.
		/// </summary>
		/// <param name="directoryObject">
		/// A directory object for which
		/// to search for possible parent groups.
		/// </param>
		/// <param name="contextDomain">
		/// A context domain for which to build filters.
		/// </param>
		public PossibleParentGroupsFilterBuilder(DirectoryObject directoryObject, ManagedDomain contextDomain)
			: base(contextDomain)
		{
			this.directoryObject = directoryObject;
		}

		/// <summary>
		/// Builds LDAP search filters according to the rules for possible
		/// parent groups of the given directory object.
		/// </summary>
		public override void BuildSearchFilters()
		{
			// With no object there is nothing to narrow by, so only Filter is set, no exclusion is
			// added and the domain and forest filters are left untouched.
			if (directoryObject == null)
			{
				Filter = AllGroupsFilterPart;
				return;
			}

			if (directoryObject is DirectoryGroup)
			{
				BuildFiltersForGroup((DirectoryGroup)directoryObject);
			}
			else
			{
				BuildFiltersForObject();
			}
		}

		/// <summary>
		/// The scope-specific filters come first; then the group's own DN is added as an exclusion
		/// on every path, including the fallback for an unrecognized scope.
		/// </summary>
		private void BuildFiltersForGroup(DirectoryGroup directoryGroup)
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
			else
			{
				Filter = AllGroupsFilterPart;
			}

			AddObjectExclusion(new DNDirectoryObjectKey(directoryGroup.DN));
		}

		private void BuildFiltersForGlobalGroup()
		{
			// Read once and reused by both branches below.
			bool isDomainMixed = IsContextDomainInMixedMode();

			if (isDomainMixed)
			{
				// Mixed mode yields "(|(&(!security)(all groups))(&(security)(local)))": either a
				// non-security group of any kind or a security local group. CurrentForestFilter
				// stays unset here.
				var builder = new StringBuilder();
				builder.Append("(|");
				builder.Append("(&");
				builder.Append("(!" + SecurityGroupsFilterPart + ")");
				builder.Append(AllGroupsFilterPart);
				builder.Append(")");
				builder.Append("(&");
				builder.Append(SecurityGroupsFilterPart);
				builder.Append(LocalGroupsFilterPart);
				builder.Append(")");
				builder.Append(")");

				CurrentDomainFilter = builder.ToString();
			}
			else
			{
				CurrentDomainFilter = AllGroupsFilterPart;
			}

			if (isDomainMixed)
			{
				Filter = LocalGroupsFilterPart;
			}
			else
			{
				// Matches groups whose groupType has either the universal or the domain-local bit
				// set.
				CurrentForestFilter = Adaxes.Ldap.FilterBuilder.CreateBitORMatch(
									"groupType",
									(int)(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP));
				Filter = LocalGroupsFilterPart;
			}
		}

		private void BuildFiltersForLocalGroup()
		{
			// Only Filter is assigned for a local group; the domain and forest filters are not
			// touched in either mode.
			if (IsContextDomainInMixedMode())
			{
				var builder = new StringBuilder();

				// In mixed mode, only non-security local groups qualify.
				builder.Append("(&");
				builder.Append("(!");
				builder.Append(SecurityGroupsFilterPart);
				builder.Append(")");
				builder.Append(LocalGroupsFilterPart);
				builder.Append(")");

				Filter = builder.ToString();
			}
			else
			{
				var builder = new StringBuilder();

				// In native mode, local groups qualify, except those excluded by
				// ExcludeBuiltinGroupsFilterPart.
				builder.Append("(&");
				builder.Append(ExcludeBuiltinGroupsFilterPart);
				builder.Append(LocalGroupsFilterPart);
				builder.Append(")");

				Filter = builder.ToString();
			}
		}

		private void BuildFiltersForUniversalGroup()
		{
			if (IsContextDomainInMixedMode())
			{
				var builder = new StringBuilder();

				// Same shape as the mixed global case, but the non-security branch is limited to
				// universal or domain-local groups.
				builder.Append("(|");
				builder.Append("(&");
				builder.Append("(!" + SecurityGroupsFilterPart + ")");
				builder.Append(Adaxes.Ldap.FilterBuilder.CreateBitORMatch(
					"groupType",
					(int)(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP)));
				builder.Append(")");
				builder.Append("(&");
				builder.Append(SecurityGroupsFilterPart);
				builder.Append(LocalGroupsFilterPart);
				builder.Append(")");
				builder.Append(")");

				CurrentDomainFilter = builder.ToString();
			}
			else
			{
				CurrentDomainFilter = Adaxes.Ldap.FilterBuilder.CreateBitORMatch(
					"groupType",
					(int)(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP));
				CurrentForestFilter = Adaxes.Ldap.FilterBuilder.CreateBitORMatch(
					"groupType",
					(int)(ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP | ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP));
			}

			// Set after the if/else, so it applies in both modes.
			Filter = LocalGroupsFilterPart;
		}

		private void BuildFiltersForObject()
		{
			// Any group in the current domain qualifies for a non-group object.
			CurrentDomainFilter = AllGroupsFilterPart;

			// Only these four object types narrow the forest filter and set Filter; any other type
			// gets all groups in the forest and leaves Filter unchanged.
			if (directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.Computer
				|| directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.User
				|| directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.LinkedMailbox
				|| directoryObject.ObjectTypeCode == DirectoryObjectTypeCode.ResourceMailbox)
			{
				ADS_GROUP_TYPE_ENUM groupTypeFlags = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP |
					ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;

				CurrentForestFilter = Adaxes.Ldap.FilterBuilder.CreateExtensible(
					"groupType",
					"1.2.840.113556.1.4.804",
					((int)groupTypeFlags).ToString(CultureInfo.InvariantCulture));

				// The variable is reused, so Filter matches only the domain-local bit, while the
				// forest filter above matches either bit.
				groupTypeFlags = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP;

				Filter = Adaxes.Ldap.FilterBuilder.CreateExtensible(
					"groupType",
					"1.2.840.113556.1.4.804",
					((int)groupTypeFlags).ToString(CultureInfo.InvariantCulture));
			}
			else
			{
				CurrentForestFilter = AllGroupsFilterPart;
			}
		}
	}
}
