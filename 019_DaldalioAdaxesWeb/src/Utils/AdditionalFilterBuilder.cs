using System;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Search;

namespace Daldalio.Adaxes.Web.Utils
{
	/// <summary>
	/// Helper class which is used to build additional LDAP filter
	/// from the specified object types and custom LDAP filter.
	/// </summary>
	internal class AdditionalFilterBuilder
	{
		#region Fields

		/// <summary>
		/// May be null; it is only passed through to value-reference resolution.
		/// </summary>
		private IHttpContext context;

		#endregion


		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AdditionalFilterBuilder"/> class.
		/// </summary>
		/// <param name="context">
		/// The <see cref="IHttpContext"/> associated with the current request.
		/// </param>
		public AdditionalFilterBuilder(IHttpContext context)
		{
			this.context = context;
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Builds and returns the additional LDAP filter
		/// using the specified <paramref name="objectTypes"/> and <paramref name="ldapFilter"/>.
		/// </summary>
		/// <param name="objectTypes">
		/// The allowed object types.
		/// </param>
		/// <param name="ldapFilter">
		/// Custom LDAP filter to extend the standard object type filter.
		/// </param>
		/// <returns>
		/// The additional LDAP filter which is build using the specified properties.
		/// </returns>
		public string BuildFilter(SearchObjectTypes objectTypes, string ldapFilter)
		{
			// Filter stays null when no custom filter is given, and CreateAnded then receives only
			// the object-type part.
			string filter = null;
			if (!String.IsNullOrEmpty(ldapFilter))
			{
				// Value references in the custom filter are resolved against the current user
				// before combining.
				filter = ValueReferenceUtils.ResolveOnCurrentUser(ldapFilter, context, true);
			}

			string objectTypeFilter = BuildObjectTypeFilter(objectTypes);
			return FilterBuilder.CombineWithAnd(filter, objectTypeFilter);
		}

		/// <summary>
		/// Builds and returns the LDAP filter to match the specified <paramref name="objectTypes"/>.
		/// </summary>
		/// <param name="objectTypes">The allowed object types.</param>
		/// <returns>
		/// The LDAP filter which is built using the specified <paramref name="objectTypes"/>.
		/// </returns>
		public static string BuildObjectTypeFilter(SearchObjectTypes objectTypes)
		{
			// None yields no type restriction rather than an empty "(|)" filter, which would be
			// invalid.
			if (objectTypes == SearchObjectTypes.None)
			{
				return null;
			}

			StringBuilder builder = new StringBuilder();
			builder.Append("(|");

			if ((objectTypes & SearchObjectTypes.Groups) != 0)
			{
				string groupFilter = FilterBuilder.CreateObjectTypesFilter(new string[] { "group" });
				string groupAnywayFilter = null;

				// The high bit of groupType (int.MinValue, 0x80000000) marks security groups; it
				// is tested only when exactly one of security or distribution is requested.
				if ((objectTypes & SearchObjectTypes.GroupsSecurity) != 0
					&& (objectTypes & SearchObjectTypes.GroupsDistribution) == 0)
				{
					groupAnywayFilter = FilterBuilder.CreateBitAndMatch("groupType", int.MinValue);
				}
				if ((objectTypes & SearchObjectTypes.GroupsSecurity) == 0
					&& (objectTypes & SearchObjectTypes.GroupsDistribution) != 0)
				{
					groupAnywayFilter = FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("groupType", int.MinValue));
				}

				// When both or neither subtype flag is set, all groups match.
				if (!String.IsNullOrEmpty(groupAnywayFilter))
				{
					builder.Append(FilterBuilder.CombineWithAnd(groupFilter, groupAnywayFilter));
				}
				else
				{
					builder.Append(groupFilter);
				}
			}

			if ((objectTypes & SearchObjectTypes.Contacts) != 0)
			{
				builder.Append(FilterBuilder.CreateObjectTypesFilter(new string[] { "contact" }));
			}

			if ((objectTypes & SearchObjectTypes.Computers) != 0)
			{
				builder.Append(FilterBuilder.CreateObjectTypesFilter(new string[] { "computer" }));
			}

			if ((objectTypes & SearchObjectTypes.Users) != 0)
			{
				string usersFilter = FilterBuilder.CreateObjectTypesFilter(new string[] { "user" });
				string usersAnywayFilter = null;

				// Bit 0x2 of userAccountControl is the account-disabled flag; a single restriction
				// applies only when exactly one of enabled or disabled is selected.
				if ((objectTypes & SearchObjectTypes.UsersDisabled) != 0
					&& (objectTypes & SearchObjectTypes.UsersEnabled) == 0)
				{
					usersAnywayFilter = FilterBuilder.CreateBitAndMatch("userAccountControl", 0x2);
				}
				if ((objectTypes & SearchObjectTypes.UsersDisabled) == 0
					&& (objectTypes & SearchObjectTypes.UsersEnabled) != 0)
				{
					usersAnywayFilter = FilterBuilder.CreateNegation(FilterBuilder.CreateBitAndMatch("userAccountControl", 0x2));
				}

				if (!String.IsNullOrEmpty(usersAnywayFilter))
				{
					builder.Append(FilterBuilder.CombineWithAnd(usersFilter, usersAnywayFilter));
				}
				else
				{
					builder.Append(usersFilter);
				}
			}

			// The result is always an OR group even with one branch, e.g.
			// "(|(objectCategory=...))".
			builder.Append(")");

			return builder.ToString();
		}

		#endregion
	}
}
