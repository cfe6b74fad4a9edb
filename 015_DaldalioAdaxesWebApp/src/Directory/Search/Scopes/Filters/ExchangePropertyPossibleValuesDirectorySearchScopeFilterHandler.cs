/*
 * Turns an Exchange property filter into the LDAP filter string for a directory search of
 * candidate values, such as recipients, trustees or moderators. The handler checks its arguments
 * and returns one setter. The setter's BuildLdapFilter branches first on RecipientLocation and
 * then on FilterType. It either returns one of the constant filters below or assembles a Send
 * As/Full Access filter from the object types that the build context reports as readable. Only the
 * External branch also resolves the forest of LinkedMailboxDomain and tests whether the searched
 * object's domain lies in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes.Filters
{
	[ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
	public class ExchangePropertyPossibleValuesDirectorySearchScopeFilterHandler :
		DirectorySearchScopeFilterHandler<ExchangePropertyPossibleValuesDirectorySearchScopeFilter>
	{
		/// <summary>
		/// Matches groups, persons and dynamic distribution lists that have both mail and
		/// mailNickname, and that either lack msExchRecipientTypeDetails while
		/// msExchUserAccountControl is not 2, or pass the masked test on
		/// msExchRecipientTypeDetails.
		/// </summary>
		private const string GeneralRecipientsFilter =
			"(&"
				+ "(|(objectCategory=group)(objectCategory=person)(objectCategory=msExchDynamicDistributionList))"
				+ "(|(&(!(msExchUserAccountControl=2))(!(msExchRecipientTypeDetails=*)))(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2261300283391))"
				+ "(mail=*)"
				+ "(mailNickname=*)"
			+ ")";

		/// <summary>
		/// Online form of the general filter: groups or contacts with mail, or person-category
		/// users with no msExchRecipientTypeDetails or one that passes its own mask; mailNickname
		/// is not required.
		/// </summary>
		private const string GeneralRecipientsOnlineFilter =
			"(|"
				+ "(&(|(objectCategory=group)(&(objectCategory=person)(objectClass=contact)))(mail=*))"
				+ "(&(&(objectClass=user)(objectCategory=person))(|(!(msExchRecipientTypeDetails=*))(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2261302444221)))"
			+ ")";

		/// <summary>
		/// Users with mail and mailNickname, under the same "absent with msExchUserAccountControl
		/// not 2, or masked match" rule as the general filter, but with a different mask.
		/// </summary>
		private const string SendOnBehalfOfTrusteesFilter =
			"(&"
				+ "(objectClass=user)"
				+ "(mail=*)"
				+ "(|"
					+ "(&(!(msExchUserAccountControl=2))(!(msExchRecipientTypeDetails=*)))"
					+ "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787)"
				+ ")"
				+ "(mailNickname=*)"
			+ ")";

		/// <summary>
		/// Also serves as the user part of the Send As/Full Access filters and as the fallback for
		/// several External cases: accounts of this sAMAccountType whose msExchRecipientTypeDetails
		/// is absent or fails the masked test.
		/// </summary>
		private const string SendOnBehalfOfTrusteesOnlineFilter =
			"(&"
				+ "(sAMAccountType=805306368)"
				+ "(|"
					+ "(!(msExchRecipientTypeDetails=*))"
					+ "(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=7241860145202))"
				+ ")"
			+ ")";

		/// <summary>
		/// Same shape as the send-on-behalf filter, but limited to the person category rather than
		/// the user class, and with its own mask.
		/// </summary>
		private const string GroupModeratorsFilter =
			"(&"
				+ "(objectCategory=person)"
				+ "(mail=*)"
				+ "(|"
					+ "(&(!(msExchUserAccountControl=2))(!(msExchRecipientTypeDetails=*)))"
					+ "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=36507222223)"
				+ ")"
				+ "(mailNickname=*)"
			+ ")";

		/// <summary>
		/// Unlike the on-premise moderator filter, this one requires neither mail nor mailNickname.
		/// </summary>
		private const string GroupModeratorsOnlineFilter =
			"(&"
				+ "(objectCategory=person)"
				+ "(|"
					+ "(!(msExchRecipientTypeDetails=*))"
					+ "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=36507222221)"
				+ ")"
			+ ")";

		/// <summary>
		/// User accounts that pass the masked test, or groups with mail and mailNickname whose
		/// groupType has the high bit set (0x80000000, the same value the external Send As builder
		/// tests).
		/// </summary>
		private const string CalendarPermissionsTrusteesFilter =
			"(|"
				+ "(&"
					+ "(sAMAccountType=805306368)"
					+ "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787)"
				+ ")"
				+ "(&"
					+ "(objectCategory=group)"
					+ "(groupType:1.2.840.113556.1.4.803:=2147483648)"
					+ "(mail=*)"
					+ "(mailNickname=*)"
				+ ")"
			+ ")";

		/// <summary>
		/// Differs from the on-premise form in two ways: user accounts may also lack
		/// msExchRecipientTypeDetails, and groups need mail but not mailNickname.
		/// </summary>
		private const string CalendarPermissionsTrusteesOnlineFilter =
			"(|"
				+ "(&"
					+ "(sAMAccountType=805306368)"
					+ "(|"
						+ "(!(msExchRecipientTypeDetails=*))"
						+ "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787)"
				+ ")"
				+ ")"
				+ "(&"
					+ "(objectCategory=group)"
					+ "(groupType:1.2.840.113556.1.4.803:=2147483648)"
					+ "(mail=*)"
				+ ")"
			+ ")";

		/// <summary>
		/// resolvedLdapFilter is not checked here and reaches the setter unchanged as its
		/// additional filter.
		/// </summary>
		protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
			ExchangePropertyPossibleValuesDirectorySearchScopeFilter filter, string resolvedLdapFilter,
			ICreateDirectorySearcherContext context)
		{
			if (filter == null)
				throw new ArgumentNullException("filter");

			if (context == null)
				throw new ArgumentNullException("context");

			return new IDirectorySearchScopeFilterSetter[]
			{
				new ExchangePropertyPossibleValuesDirectorySearchScopeFilterSetter(
					filter, resolvedLdapFilter, context)
			};
		}

		protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(
			ExchangePropertyPossibleValuesDirectorySearchScopeFilter filter,
			string resolvedLdapFilter, ICreateDirectorySearcherContext context)
		{
			return null;
		}

		private class ExchangePropertyPossibleValuesDirectorySearchScopeFilterSetter :
			DirectorySearchScopeFilterSetter
		{
			public ExchangePropertyPossibleValuesDirectorySearchScopeFilterSetter(
				ExchangePropertyPossibleValuesDirectorySearchScopeFilter filter,
				string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext)
				: base(filter, additionalLdapFilter, createSearcherContext)
			{
			}

			/// <summary>
			/// baseObjectDN must be non-empty for every location, although only the External branch
			/// uses it. A RecipientLocation value outside the three cases gets a filter that
			/// matches no object.
			/// </summary>
			protected override string BuildLdapFilter(string baseObjectDN,
				IBuildLdapFilterContext buildFilterContext)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, "baseObjectDN");

				if (buildFilterContext == null)
					throw new ArgumentNullException("buildFilterContext");

				switch (Filter.RecipientLocation)
				{
					case ExchangeRecipientLocationType.External:
						return BuildExternalFilter(baseObjectDN, buildFilterContext);
					case ExchangeRecipientLocationType.Online:
						return BuildOnlineFilter(buildFilterContext);
					case ExchangeRecipientLocationType.OnPremise:
						return BuildOnPremiseFilter(buildFilterContext);
				}

				return FilterBuilder.CreateNoObjectFilter();
			}

			/// <summary>
			/// The flag is true only when LinkedMailboxDomain is set and the object's domain name
			/// is in that domain's forest, compared case-insensitively. For example, if the forest
			/// holds domains named A and B, an object in domain "a" sets the flag. If
			/// LinkedMailboxDomain is empty, the set stays null, the flag is false, and every type
			/// takes its outside-the-forest branch.
			/// </summary>
			private string BuildExternalFilter(string baseObjectDN, IBuildLdapFilterContext context)
			{
				ManagedDomain targetObjectDomain = CreateSearcherContext.ManagedDomainsUtils
					.GetObjectDomain(baseObjectDN);

				HashSet<string> domainNamesInSameForest = null;
				if (!string.IsNullOrEmpty(Filter.LinkedMailboxDomain))
				{
					// Create HashSet to use OrdinalIgnoreCase comparison.
					domainNamesInSameForest = new HashSet<string>(
						CreateSearcherContext.ManagedDomainsUtils.GetDomainsFromSameForest(Filter.LinkedMailboxDomain)
								.Select(x => x.Name),
						StringComparer.OrdinalIgnoreCase);
				}

				bool isObjectDomainInSameForestAsTheLinkedMailbox = (domainNamesInSameForest != null) &&
					domainNamesInSameForest.Contains(targetObjectDomain.Name);

				switch (Filter.FilterType)
				{
					case EditExchangePropertyFilterType.General:
						if (isObjectDomainInSameForestAsTheLinkedMailbox)
						{
							return GeneralRecipientsFilter;
						}
						else
						{
							return SendOnBehalfOfTrusteesOnlineFilter;
						}
					case EditExchangePropertyFilterType.SendOnBehalfOfTrustees:
						if (isObjectDomainInSameForestAsTheLinkedMailbox)
						{
							return SendOnBehalfOfTrusteesFilter;
						}
						else
						{
							return SendOnBehalfOfTrusteesOnlineFilter;
						}
					case EditExchangePropertyFilterType.SendAsFullAccessTrustees:
						if (isObjectDomainInSameForestAsTheLinkedMailbox)
						{
							return BuildSendAsFullAccessTrusteesFilter(false, context);
						}
						else
						{
							return BuildSendAsFullAccessTrusteesExternalFilter(context);
						}
					// Calendar trustees, and any type not listed, get the user-only online filter
					// whatever the forest check says.
					case EditExchangePropertyFilterType.CalendarPermissionsTrustees:
						return SendOnBehalfOfTrusteesOnlineFilter;
				}

				return SendOnBehalfOfTrusteesOnlineFilter;
			}

			/// <summary>
			/// Online filters ignore forests. Only the Send As/Full Access case reads the context,
			/// and types not listed fall back to the general online filter.
			/// </summary>
			private string BuildOnlineFilter(IBuildLdapFilterContext context)
			{
				switch (Filter.FilterType)
				{
					case EditExchangePropertyFilterType.General:
						return GeneralRecipientsOnlineFilter;
					case EditExchangePropertyFilterType.SendOnBehalfOfTrustees:
						return SendOnBehalfOfTrusteesOnlineFilter;
					case EditExchangePropertyFilterType.GroupModerators:
						return GroupModeratorsOnlineFilter;
					case EditExchangePropertyFilterType.SendAsFullAccessTrustees:
						return BuildSendAsFullAccessTrusteesFilter(true, context);
					case EditExchangePropertyFilterType.CalendarPermissionsTrustees:
						return CalendarPermissionsTrusteesOnlineFilter;
				}

				return GeneralRecipientsOnlineFilter;
			}

			/// <summary>
			/// Mirrors the online mapping with the on-premise constants, defaulting to the general
			/// recipients filter.
			/// </summary>
			private string BuildOnPremiseFilter(IBuildLdapFilterContext context)
			{
				switch (Filter.FilterType)
				{
					case EditExchangePropertyFilterType.General:
						return GeneralRecipientsFilter;
					case EditExchangePropertyFilterType.SendOnBehalfOfTrustees:
						return SendOnBehalfOfTrusteesFilter;
					case EditExchangePropertyFilterType.GroupModerators:
						return GroupModeratorsFilter;
					case EditExchangePropertyFilterType.SendAsFullAccessTrustees:
						return BuildSendAsFullAccessTrusteesFilter(false, context);
					case EditExchangePropertyFilterType.CalendarPermissionsTrustees:
						return CalendarPermissionsTrusteesFilter;
				}

				return GeneralRecipientsFilter;
			}

			/// <summary>
			/// ORs the user-only online filter (if users are readable) with groups whose groupType
			/// has the high bit set and passes a bit-OR match on 2 | 8 (10). If neither type is
			/// readable, the never-matching filter is returned.
			/// </summary>
			private static string BuildSendAsFullAccessTrusteesExternalFilter(IBuildLdapFilterContext context)
			{
				var resultFilters = new List<string>();

				if (context.IsObjectTypeReadable("user"))
				{
					resultFilters.Add(SendOnBehalfOfTrusteesOnlineFilter);
				}

				if (context.IsObjectTypeReadable("group"))
				{
					string bitAndMatch = FilterBuilder.CreateBitAndMatch("groupType", unchecked((int)0x80000000));
					string bitORMatch = FilterBuilder.CreateBitORMatch("groupType", 2 | 8);
					resultFilters.Add("(&" + bitAndMatch + bitORMatch + ")");
				}

				if (resultFilters.Count == 0)
				{
					// Matches nothing.
					return "(!(objectClass=*))";
				}

				return FilterBuilder.CreateFromParts("|", resultFilters.ToArray());
			}

			/// <summary>
			/// On premises the user part is user accounts that pass the masked test or have no
			/// msExchRecipientTypeDetails; online it reuses the user-only online filter. Groups
			/// need only the groupType high bit. A single part is returned as it is; two parts are
			/// wrapped as "(|user-part group-part)".
			/// </summary>
			private static string BuildSendAsFullAccessTrusteesFilter(bool exchangeOnline,
				IBuildLdapFilterContext context)
			{
				var resultFilters = new List<string>();

				if (context.IsObjectTypeReadable("user"))
				{
					if (exchangeOnline)
					{
						resultFilters.Add(SendOnBehalfOfTrusteesOnlineFilter);
					}
					else
					{
						resultFilters.Add(
							"(&"
								+ "(sAMAccountType=805306368)"
								+ "(|"
									+ "(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=2147483787)"
									+ "(!(msExchRecipientTypeDetails=*))"
								+ ")"
							+ ")");
					}
				}

				if (context.IsObjectTypeReadable("group"))
				{
					resultFilters.Add("(&(objectCategory=group)(groupType:1.2.840.113556.1.4.803:=2147483648))");
				}

				if (resultFilters.Count == 0)
				{
					// Matches nothing.
					return "(!(objectClass=*))";
				}

				if (resultFilters.Count == 1)
				{
					return resultFilters[0];
				}
				else
				{
					var sb = new StringBuilder();
					sb.Append("(|");
					foreach (string filterPart in resultFilters)
					{
						sb.Append(filterPart);
					}
					sb.Append(")");
					return sb.ToString();
				}
			}
		}
	}
}
