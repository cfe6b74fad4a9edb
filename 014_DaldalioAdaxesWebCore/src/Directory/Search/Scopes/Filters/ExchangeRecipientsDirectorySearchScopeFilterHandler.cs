/*
 * Builds the LDAP filter for searches over Exchange recipients such as mailboxes and mail-enabled
 * users, groups and contacts. The handler produces one setter. Its BuildLdapFilter first settles
 * the Exchange organization types, from the filter's location or from the base object's domain. It
 * then keeps only the requested recipient types whose object classes the context marks readable.
 * Each kept type adds a clause built for those organization types, and the clauses are ORed
 * together. An archive requirement and the resolved template filter are ANDed on; if no
 * organization type or recipient type remains, the no-object filter is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	[ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
	public class ExchangeRecipientsDirectorySearchScopeFilterHandler : DirectorySearchScopeFilterHandler<ExchangeRecipientsDirectorySearchScopeFilter>
	{
		/// <summary>
		/// Always returns a single setter, which carries the resolved template as its additional
		/// filter.
		/// </summary>
		protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(ExchangeRecipientsDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			return new IDirectorySearchScopeFilterSetter[]
				{
					new ExchangeRecipientsDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context)
				};
		}

		/// <summary>
		/// There is no separate setter for domain DNS objects. DirectorySearchScopeFilterSetters
		/// accepts the null.
		/// </summary>
		protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(ExchangeRecipientsDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
		{
			return null;
		}

		private class ExchangeRecipientsDirectorySearchScopeFilterSetter : DirectorySearchScopeFilterSetter
		{
			/// <summary>
			/// Each mail-enabled filter has an on-premises and an online variant.
			/// BuildMailEnabledFilter picks the online one whenever Exchange Online is among the
			/// organization types. The online group, contact and user-or-contact forms drop the
			/// (mailNickname=*) requirement.
			/// </summary>
			private const string MailEnabledGroupsFilter = "(&(objectCategory=group)(mail=*)(mailNickname=*))";
			private const string MailEnabledGroupsOnlineFilter = "(&(objectCategory=group)(mail=*))";

			private const string MailEnabledUsersFilter = "(&(sAMAccountType=805306368)(mailNickname=*)(mail=*)(!(homeMDB=*))" +
				"(|(!(msExchRecipientTypeDetails=*))(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=128)))";
			private const string MailEnabledUsersOnlineFilter = "(&(sAMAccountType=805306368)(!(homeMDB=*))" +
				"(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=9133247954944))))";

			private const string MailEnabledContactsFilter = "(&(objectCategory=person)(objectClass=contact)(mail=*)(mailNickname=*))";
			private const string MailEnabledContactsOnlineFilter = "(&(objectCategory=person)(objectClass=contact)(mail=*))";

			private const string MailEnabledUserOrContactFilter = "(|(&(objectCategory=person)(objectClass=contact)(mail=*)(mailNickname=*))(&(sAMAccountType=805306368)(mailNickname=*)(mail=*)(!(homeMDB=*))" +
				"(|(!(msExchRecipientTypeDetails=*))(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=128))))";
			private const string MailEnabledUserOrContactOnlineFilter = "(|(&(objectCategory=person)(objectClass=contact)(mail=*))(&(sAMAccountType=805306368)(!(homeMDB=*))" +
				"(|(!(msExchRecipientTypeDetails=*))(!(msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=9133247954944)))))";

			/// <summary>
			/// In Active Directory this matching rule matches a value that shares any set bit with
			/// the mask. ORing several recipient type constants into one mask therefore selects any
			/// of those types.
			/// </summary>
			private const string BitwiseAndMatchingRuleOid = "1.2.840.113556.1.4.804";

			/// <summary>
			/// Single-bit masks for msExchRecipientTypeDetails, which the Build*Filter methods
			/// combine with |.
			/// </summary>
			private const long UserMailboxRecipientType = 1L;
			private const long LinkedMailboxRecipientType = 2L;
			private const long SharedMailboxRecipientType = 4L;
			private const long LegacyMailboxRecipientType = 8L;
			private const long RoomMailboxRecipientType = 16L;
			private const long EquipmentMailboxRecipientType = 32L;
			private const long RemoteUserMailboxRecipientType = 2147483648L;
			private const long RemoteRoomMailboxRecipientType = 8589934592L;
			private const long RemoteEquipmentMailboxRecipientType = 17179869184L;
			private const long RemoteSharedMailboxRecipientType = 34359738368L;

			public ExchangeRecipientsDirectorySearchScopeFilterSetter(ExchangeRecipientsDirectorySearchScopeFilter filter, string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext)
				:
				base(filter, additionalLdapFilter, createSearcherContext)
			{ }

			protected override string BuildLdapFilter(string baseObjectDN, IBuildLdapFilterContext buildFilterContext)
			{
				Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, "baseObjectDN");

				if (buildFilterContext == null)
				{
					throw new ArgumentNullException("buildFilterContext");
				}

				ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes = this.GetExchangeOrganizationTypes(baseObjectDN, this.Filter.RecipientLocation);
				// Location None maps to no organization type and so to the no-object filter. A
				// domain whose available types cast to NONE ends the same way.
				if (exchangeOrganizationTypes == ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE)
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				List<string> filters = new List<string>();
				List<string> objectTypeFilters = new List<string>();

				// Zero here means none of the requested types has a readable object class.
				ExchangeRecipientTypes mailboxTypes = this.GetRequiredRecipientTypes(buildFilterContext);
				if (mailboxTypes == default(ExchangeRecipientTypes))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				// Each selected type adds its clause. A type whose builder returns an empty string
				// is skipped, for example linked mailboxes without an on-premises organization.
				if ((mailboxTypes & ExchangeRecipientTypes.UserMailbox) > default(ExchangeRecipientTypes))
				{
					string query = BuildUserMailboxesFilter(exchangeOrganizationTypes);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.SharedMailbox) > default(ExchangeRecipientTypes))
				{
					string query = BuildSharedMailboxesFilter(exchangeOrganizationTypes);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.LinkedMailbox) > default(ExchangeRecipientTypes))
				{
					string query = BuildLinkedMailboxesFilter(exchangeOrganizationTypes);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.RoomMailbox) > default(ExchangeRecipientTypes))
				{
					string query = BuildResourceMailboxesFilter(
						exchangeOrganizationTypes,
						RoomMailboxRecipientType,
						RemoteRoomMailboxRecipientType);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.EquipmentMailbox) > default(ExchangeRecipientTypes))
				{
					string query = BuildResourceMailboxesFilter(
						exchangeOrganizationTypes,
						EquipmentMailboxRecipientType,
						RemoteEquipmentMailboxRecipientType);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.MailEnabledGroups) > default(ExchangeRecipientTypes))
				{
					string query = BuildMailEnabledFilter(
						exchangeOrganizationTypes,
						MailEnabledGroupsOnlineFilter,
						MailEnabledGroupsFilter);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.MailEnabledUsers) > default(ExchangeRecipientTypes))
				{
					string query = BuildMailEnabledFilter(
						exchangeOrganizationTypes,
						MailEnabledUsersOnlineFilter,
						MailEnabledUsersFilter);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.MailEnabledContacts) > default(ExchangeRecipientTypes))
				{
					string query = BuildMailEnabledFilter(
						exchangeOrganizationTypes,
						MailEnabledContactsOnlineFilter,
						MailEnabledContactsFilter);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				if ((mailboxTypes & ExchangeRecipientTypes.MailEnabledUserOrContact) > default(ExchangeRecipientTypes))
				{
					string query = BuildMailEnabledFilter(
						exchangeOrganizationTypes,
						MailEnabledUserOrContactOnlineFilter,
						MailEnabledUserOrContactFilter);
					if (!string.IsNullOrEmpty(query))
					{
						objectTypeFilters.Add(query);
					}
				}

				// The clauses are ORed together. If none were added, the no-object filter is
				// returned, because an empty result would make SetFilters fall back to the
				// context's default filter.
				string mailEnabledObjectFilter = FilterBuilder.CreateFromParts("|", objectTypeFilters.ToArray());
				if (string.IsNullOrEmpty(mailEnabledObjectFilter))
				{
					return FilterBuilder.CreateNoObjectFilter();
				}

				filters.Add(mailEnabledObjectFilter);

				// Archive-only further limits matches to objects that have
				// msExchArchiveDatabaseLink set.
				if (this.Filter.IsArchiveOnly)
				{
					filters.Add("(msExchArchiveDatabaseLink=*)");
				}

				// The resolved template filter is ANDed onto the combined clauses.
				return FilterBuilder.CombineWithAnd(FilterBuilder.CreateFromParts("&", filters.ToArray()), this.AdditionalLdapFilter);
			}

			/// <summary>
			/// Walks every ExchangeRecipientTypes value. When the filter's RecipientTypes is zero
			/// all values are candidates; otherwise only those sharing a bit with it are. A
			/// candidate is kept if any of its object classes is readable. Example: with
			/// RecipientTypes = SharedMailbox | MailEnabledGroups and only "group" readable, the
			/// result is MailEnabledGroups, because SharedMailbox needs "user".
			/// </summary>
			private ExchangeRecipientTypes GetRequiredRecipientTypes(IBuildLdapFilterContext context)
			{
				ExchangeRecipientTypes result = default(ExchangeRecipientTypes);

				foreach (ExchangeRecipientTypes recipientType in Enum.GetValues(typeof(ExchangeRecipientTypes)))
				{
					if (this.Filter.RecipientTypes == default(ExchangeRecipientTypes) || (this.Filter.RecipientTypes & recipientType) > default(ExchangeRecipientTypes))
					{
						foreach (string objectClass in GetObjectClass(recipientType))
						{
							if (context.IsObjectTypeReadable(objectClass))
							{
								result |= recipientType;
								break;
							}
						}
					}
				}

				return result;
			}

			/// <summary>
			/// Returns the object classes whose readability decides whether a recipient type can be
			/// searched. Values outside the switch yield an empty array and so are never selected.
			/// </summary>
			private static string[] GetObjectClass(ExchangeRecipientTypes mailboxType)
			{
				List<string> result = new List<string>();

				switch (mailboxType)
				{
					case ExchangeRecipientTypes.UserMailbox:
					case ExchangeRecipientTypes.SharedMailbox:
						result.Add("user");
						break;
					case ExchangeRecipientTypes.LinkedMailbox:
						result.Add("adm-LinkedMailbox");
						break;
					case ExchangeRecipientTypes.RoomMailbox:
						result.Add("adm-RoomMailbox");
						break;
					case ExchangeRecipientTypes.EquipmentMailbox:
						result.Add("adm-EquipmentMailbox");
						break;
					case ExchangeRecipientTypes.MailEnabledGroups:
						result.Add("group");
						break;
					case ExchangeRecipientTypes.MailEnabledUsers:
						result.Add("user");
						break;
					case ExchangeRecipientTypes.MailEnabledContacts:
						result.Add("contact");
						break;
					case ExchangeRecipientTypes.MailEnabledUserOrContact:
						result.Add("user");
						result.Add("contact");
						break;
				}

				return result.ToArray();
			}

			private ADM_EXCHANGE_ORGTYPE_ENUM GetExchangeOrganizationTypes(string baseObjectDN, ExchangeRecipientLocationType? recipientLocation)
			{
				// An explicit location picks exactly one organization type. A null or unmatched
				// value falls through to the domain lookup.
				if (recipientLocation != null && recipientLocation.HasValue)
				{
					switch (recipientLocation.GetValueOrDefault())
					{
						case ExchangeRecipientLocationType.Office365:
							return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE;
						case ExchangeRecipientLocationType.External:
							return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL;
						case ExchangeRecipientLocationType.OnPremise:
							return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE;
						case ExchangeRecipientLocationType.None:
							return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;
					}
				}

				// With no explicit location, the domain's available organization types are used (the
				// two enums share their values).
				return (ADM_EXCHANGE_ORGTYPE_ENUM)this.CreateSearcherContext.ManagedDomainsUtils.GetObjectDomain(baseObjectDN).AvailableExchangeOrganizationTypes;
			}

			private static string BuildMailEnabledFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes, string onlineFilter, string onPremiseFilter)
			{
				// The Exchange Online bit wins even when on-premises is also present.
				if ((exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) > ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE)
				{
					return onlineFilter;
				}

				return onPremiseFilter;
			}

			private static string BuildSharedMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes)
			{
				string msExchRecipientTypeDetailsFilter;
				// With Exchange Online, shared mailboxes are users that lack
				// msExchRecipientTypeDetails or carry mask 4 | 34359738368 = 34359738372. Without
				// it, only mask 4 is tested and the details attribute must be present.
				if ((exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) > ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE)
				{
					long recipientTypeDetails =
						SharedMailboxRecipientType |
						RemoteSharedMailboxRecipientType;

					msExchRecipientTypeDetailsFilter = "(|(!(msExchRecipientTypeDetails=*))" + BuildRecipientTypeDetailsFilter(recipientTypeDetails) + ")";
				}
				else
				{
					msExchRecipientTypeDetailsFilter = BuildRecipientTypeDetailsFilter(SharedMailboxRecipientType);
				}

				return "(&(sAMAccountType=805306368)" + msExchRecipientTypeDetailsFilter + ")";
			}

			private static string BuildResourceMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes, long recipientTypeDetails, long remoteRecipientTypeDetails)
			{
				// Online adds the remote bit: rooms test 16 | 8589934592 = 8589934608 and
				// equipment tests 32 | 17179869184 = 17179869216. Otherwise only 16 or 32 is
				// tested.
				bool isOffice365 = (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) > ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;

				long recipientTypeDetailsFilterValue = recipientTypeDetails;
				if (isOffice365)
				{
					recipientTypeDetailsFilterValue |= remoteRecipientTypeDetails;
				}

				string msExchRecipientTypeDetailsFilter = BuildRecipientTypeDetailsFilter(recipientTypeDetailsFilterValue);

				return "(&(sAMAccountType=805306368)" + msExchRecipientTypeDetailsFilter + ")";
			}

			private static string BuildLinkedMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes)
			{
				// Linked mailboxes are searched only when there is an on-premises organization.
				// Otherwise the empty string makes BuildLdapFilter skip this type.
				if ((exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE) > ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE)
				{
					long recipientTypeDetails =
						LinkedMailboxRecipientType;

					string msExchRecipientTypeDetailsFilter = BuildRecipientTypeDetailsFilter(recipientTypeDetails);
					return "(&(sAMAccountType=805306368)" + msExchRecipientTypeDetailsFilter + ")";
				}

				return string.Empty;
			}

			private static string BuildUserMailboxesFilter(ADM_EXCHANGE_ORGTYPE_ENUM exchangeOrganizationTypes)
			{
				bool isOffice365 = (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) > ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;
				bool isOffline = (exchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL) > ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;

				// Online or external organizations accept users without msExchRecipientTypeDetails
				// or with mask 1 | 8 | 2147483648 = 2147483657. Purely on-premises ones accept
				// either of two cases: no details attribute, a homeMDB and
				// msExchUserAccountControl other than 2; or mask 1 | 8 = 9.
				if (isOffice365 || isOffline)
				{
					long recipientTypeDetails =
						UserMailboxRecipientType |
						LegacyMailboxRecipientType |
						RemoteUserMailboxRecipientType;

					return "(&(sAMAccountType=805306368)(|(!(msExchRecipientTypeDetails=*))" + BuildRecipientTypeDetailsFilter(recipientTypeDetails) + "))";
				}
				else
				{
					long recipientTypeDetails =
						UserMailboxRecipientType |
						LegacyMailboxRecipientType;

					return "(&(sAMAccountType=805306368)(|(&(!(msExchUserAccountControl=2))(!(msExchRecipientTypeDetails=*))(homeMDB=*))" + BuildRecipientTypeDetailsFilter(recipientTypeDetails) + "))";
				}
			}

			/// <summary>
			/// For example, 4 becomes (msExchRecipientTypeDetails:1.2.840.113556.1.4.804:=4).
			/// Invariant culture keeps the number's text independent of the current culture.
			/// </summary>
			private static string BuildRecipientTypeDetailsFilter(long recipientTypeDetails)
			{
				return string.Format(CultureInfo.InvariantCulture, "(msExchRecipientTypeDetails:{0}:={1})", BitwiseAndMatchingRuleOid, recipientTypeDetails);
			}
		}
	}
}
