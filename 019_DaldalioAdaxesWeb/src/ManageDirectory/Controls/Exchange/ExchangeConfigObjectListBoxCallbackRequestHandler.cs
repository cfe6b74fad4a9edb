/*
 * Answers list-box callback requests for Exchange configuration objects. The handler registers one
 * executor per operation name. All executors read the recipient paths from the request arguments.
 * Every executor except the mailbox-database one asks an ExchangeQueriesHelper, bound to the
 * nearest service, for object references and turns each reference into a ListBoxItem with extra
 * display properties and an icon. BaseExecutor owns that conversion loop, and subclasses override
 * item creation to add their own properties. Mailbox databases take a separate route: recipient
 * paths are mapped to distinct operating managed domains, the Exchange servers of those domains
 * are collected without repeats, and every mailbox database on those servers becomes one item.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	internal class ExchangeConfigObjectListBoxCallbackRequestHandler : CallbackRequestHandler
	{
		public const string Key = "ExchangeConfigObjectListBoxHandler";

		/// <summary>
		/// Each executor returns exactly one of these from OperationName.
		/// </summary>
		public const string LoadExpansionServersOperationName = "LoadExpansionServers";
		public const string LoadPolicyOperationName = "LoadPolicy";
		public const string LoadSharingPolicyOperationName = "LoadSharingPolicy";
		public const string LoadActiveSyncPolicyOperationName = "LoadActiveSyncPolicy";
		public const string LoadDialPlanOperationName = "LoadDialPlan";
		public const string LoadUMMailboxPoliciesOperationName = "LoadUMMailboxPolicies";
		public const string LoadMailboxDatabasesOperationName = "LoadMailboxDatabases";

		/// <summary>
		/// Accepted values of the PolicyKey argument. LoadPolicyExecutor compares the argument with
		/// these names ignoring case, and ManagedFolderPolicy also changes the icon of the
		/// resulting items.
		/// </summary>
		public const string ManagedFolderPolicy = "ManagedFolderPolicy";
		public const string RoleAssignmentPolicy = "RoleAssignmentPolicy";
		public const string RetentionPolicy = "RetentionPolicy";
		public const string AddressBookPolicy = "AddressBookPolicy";
		public const string OwaPolicy = "OwaPolicy";
		public const string MobileDevicePolicy = "MobileDevicePolicy";
		public const string ActiveSyncPolicy = "ActiveSyncPolicy";
		/// <summary>
		/// Argument key read as a bool by the UM mailbox policy executor and passed unchanged to
		/// the policy query.
		/// </summary>
		public const string FilterPoliciesByDialPlan = "FilterPoliciesByDialPlan";

		/// <summary>
		/// Keys under which the executors store extra per-item values in ListBoxItem.Properties.
		/// </summary>
		private const string VersionPropertyName = "version";
		private const string OrganizationPropertyName = "organizationName";
		private const string DialPlanTypePropertyName = "dialPlanType";
		private const string ExtNumberDigitsPropertyName = "extNumbDigits";
		private const string MinPinLengthPropertyName = "minPinLength";
		private const string DigitsPropertyName = "digits";
		private const string PhoneContextPropertyName = "phoneContext";
		private const string SharingEnabledPropertyName = "sharingEnabled";
		private const string DomainsPropertyName = "domains";
		private const string DefaultPropertyName = "default";
		private const string AssociatedDialPlanPropertyName = "associatedDialPlan";
		private const string NonProvisionableDeviceAllowedPropertyName = "npdAllowed";
		private const string DevicePasswordRequiredPropertyName = "devicePasswordRequired";
		private const string ServerDisplayNamePropertyName = "serverDisplayName";

		/// <summary>
		/// Argument key holding the array of recipient paths used to scope every query in this
		/// handler.
		/// </summary>
		private const string RecipientPathsKey = "RecipientPaths";
		public const string PolicyKey = "Policy";

		/// <summary>
		/// Builds the handler's executors, one for each of the seven operation name constants
		/// above.
		/// </summary>
		protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
		{
			return new CallbackRequestOperationExecutor[]
			{
				new LoadExpansionServersExecutor(), 
				new LoadPolicyExecutor(), 
				new LoadSharingPolicyExecutor(), 
				new LoadActiveSyncPolicyExecutor(), 
				new LoadDialPlanExecutor(),
				new LoadUMMailboxPolicies(),
				new LoadMailboxDatabasesOperation()
			};
		}

		/// <summary>
		/// A new helper is created on every request, bound to whichever service the factory reports
		/// as nearest for this request context.
		/// </summary>
		private static ExchangeQueriesHelper GetExchangeQueries(IHttpContext context)
		{
			IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
			ExchangeQueriesHelper result = new ExchangeQueriesHelper(service);

			return result;
		}

		/// <summary>
		/// The array may come back null or empty. LoadMailboxDatabasesOperation treats that as "use
		/// all managed domains", while the other executors pass it straight to the query helper.
		/// </summary>
		private static string[] ExtractRecipientPaths(IDictionary<string, object> arguments)
		{
			return GetArgument<string[]>(arguments, RecipientPathsKey, true);
		}

		/// <summary>
		/// Common base for the executors that get object references from ExchangeQueriesHelper.
		/// GetResultList drives the loop, and the virtual CreateListBoxItem lets each subclass add
		/// type-specific properties on top of the shared ones.
		/// </summary>
		private abstract class BaseExecutor : CallbackRequestOperationExecutor
		{
			/// <summary>
			/// Keeps the order of the input references and makes one item per reference. A null
			/// array yields an empty list rather than null.
			/// </summary>
			protected List<ListBoxItem> GetResultList(IAdmObjectReference[] admObjectReferences)
			{
				if (admObjectReferences == null)
				{
					return new List<ListBoxItem>();
				}

				List<ListBoxItem> result = new List<ListBoxItem>(admObjectReferences.Length);
				foreach (IAdmObjectReference admObjectRef in admObjectReferences)
				{
					result.Add(this.CreateListBoxItem(admObjectRef));
				}

				return result;
			}

			/// <summary>
			/// The base item uses the reference identifier as its id and the reference name as its
			/// text. It also records the organization read from adm-CustomAttributeText1. Overrides
			/// call this first, then wrap the same reference again to read their extra attributes.
			/// </summary>
			protected virtual ListBoxItem CreateListBoxItem(IAdmObjectReference objectReference)
			{
				DirectoryObjectReference reference = new DirectoryObjectReference(objectReference);

				string itemId = reference.Identifier;
				string itemText = reference.Name;
				string organization = reference.GetPropertyValue<string>("adm-CustomAttributeText1");

				ListBoxItem item = new ListBoxItem(itemId, itemText);
				item.Properties.Add(OrganizationPropertyName, organization);
				item.Enabled = true;

				return item;
			}

			/// <summary>
			/// Returns a relative path under Images/ObjectTypeIcons, so the client must resolve it
			/// against the web application root.
			/// </summary>
			protected static string GetIconPath(string objectType)
			{
				string fileName = DirectoryObjectTypeIconManager.Instance.GetSmallIcon(
					objectType, false, false);
				return "Images/ObjectTypeIcons/" + fileName;
			}
		}

		private class LoadExpansionServersExecutor : BaseExecutor
		{
			public override string OperationName
			{
				get { return LoadExpansionServersOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				string[] recipientPaths = ExtractRecipientPaths(arguments);
				ExchangeQueriesHelper exchangeQueries = GetExchangeQueries(context);
				IAdmObjectReference[] expansionServers = exchangeQueries.GetExpansionServers(recipientPaths);
				if (expansionServers == null)
				{
					return null;
				}

				List<ListBoxItem> result = this.GetResultList(expansionServers);
				return result;
			}

			/// <summary>
			/// Adds the value of the serialNumber attribute under the "version" key and uses the
			/// expansion server icon.
			/// </summary>
			protected override ListBoxItem CreateListBoxItem(IAdmObjectReference objectReference)
			{
				ListBoxItem item = base.CreateListBoxItem(objectReference);
				DirectoryObjectReference reference = new DirectoryObjectReference(objectReference);

				string version = reference.GetPropertyValue<string>("serialNumber");
				item.Properties.Add(VersionPropertyName, version);

				item.IconPath = GetIconPath("expansionServer");

				return item;
			}
		}

		private class LoadPolicyExecutor : BaseExecutor
		{
			/// <summary>
			/// Execute sets this flag before GetResultList runs, so that CreateListBoxItem can
			/// choose the icon for the items built in the same call.
			/// </summary>
			private bool isManagedFolderPolicy;

			public override string OperationName
			{
				get { return LoadPolicyOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// The policy kind decides which query runs. For example, "owapolicy" matches
				// OwaPolicy because the comparisons below ignore case.
				string policy = GetArgument<string>(arguments, PolicyKey, true);

				string[] recipientPaths = ExtractRecipientPaths(arguments);
				ExchangeQueriesHelper exchangeQueries = GetExchangeQueries(context);
				IAdmObjectReference[] policies = null;

				// The constants are all different, so at most one branch assigns policies. An
				// unrecognised policy name leaves policies null, and Execute then returns null.
				if (StringComparer.OrdinalIgnoreCase.Equals(policy, RoleAssignmentPolicy))
				{
					policies = exchangeQueries.GetRoleAssignmentPolicies(recipientPaths);
				}
				if (StringComparer.OrdinalIgnoreCase.Equals(policy, RetentionPolicy))
				{
					policies = exchangeQueries.GetRetentionPolicies(recipientPaths);
				}
				if (StringComparer.OrdinalIgnoreCase.Equals(policy, AddressBookPolicy))
				{
					policies = exchangeQueries.GetAddressBookPolicies(recipientPaths);
				}
				if (StringComparer.OrdinalIgnoreCase.Equals(policy, OwaPolicy))
				{
					policies = exchangeQueries.GetOwaMailboxPolicies(recipientPaths);
				}
				if (StringComparer.OrdinalIgnoreCase.Equals(policy, MobileDevicePolicy))
				{
					// MobileDevicePolicy uses the same query as LoadActiveSyncPolicyExecutor, but
					// its items only get the base properties and the recipient policy icon.
					policies = exchangeQueries.GetMobileDevicesMailboxPolicies(recipientPaths);
				}
				if (StringComparer.OrdinalIgnoreCase.Equals(policy, ManagedFolderPolicy))
				{
					this.isManagedFolderPolicy = true;
					policies = exchangeQueries.GetManagedFolderMailboxPolicies(recipientPaths);
				}

				// A null query result is passed back to the caller as null, not as an empty list,
				// so the client can tell the two cases apart.
				if (policies == null)
				{
					return null;
				}

				List<ListBoxItem> result = this.GetResultList(policies);
				return result;
			}

			/// <summary>
			/// Managed folder policies get their own icon; every other policy kind shares the
			/// recipient policy icon.
			/// </summary>
			protected override ListBoxItem CreateListBoxItem(IAdmObjectReference objectReference)
			{
				ListBoxItem item = base.CreateListBoxItem(objectReference);

				if (this.isManagedFolderPolicy)
				{
					item.IconPath = GetIconPath("msExchManagedFolderPolicy");
				}
				else
				{
					item.IconPath = GetIconPath("msExchRecipientPolicy");
				}
				return item;
			}
		}

		private class LoadSharingPolicyExecutor : BaseExecutor
		{
			public override string OperationName
			{
				get { return LoadSharingPolicyOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				string[] recipientPaths = ExtractRecipientPaths(arguments);
				ExchangeQueriesHelper exchangeQueries = GetExchangeQueries(context);

				IAdmObjectReference[] sharingPolicies = exchangeQueries.GetSharingPolicies(recipientPaths);
				if (sharingPolicies == null)
				{
					return null;
				}

				List<ListBoxItem> result = this.GetResultList(sharingPolicies);
				return result;
			}

			protected override ListBoxItem CreateListBoxItem(IAdmObjectReference objectReference)
			{
				ListBoxItem item = base.CreateListBoxItem(objectReference);
				DirectoryObjectReference reference = new DirectoryObjectReference(objectReference);

				// Boolean attributes are turned into the localized Yes/No strings before being
				// stored, so the client shows them as they are. For example, a policy with sharing
				// turned on gets Strings.Yes under "sharingEnabled".
				bool sharingEnabled = reference.GetPropertyValue<bool>("msExchSharingPolicyIsEnabled");
				item.Properties.Add(SharingEnabledPropertyName, sharingEnabled ? 
					Strings.Yes : Strings.No);

				bool defaultPolicy = reference.GetPropertyValue<bool>("adm-CustomAttributeBoolean1");
				item.Properties.Add(DefaultPropertyName, defaultPolicy ? 
					Strings.Yes : Strings.No);

				// The domains attribute is stored as the single string the reference returns,
				// without splitting it.
				string domains = reference.GetPropertyValue<string>("msExchSharingPolicyDomains");
				item.Properties.Add(DomainsPropertyName, domains);

				item.IconPath = GetIconPath("msExchSharingPolicy");

				return item;
			}
		}

		private class LoadActiveSyncPolicyExecutor : BaseExecutor
		{
			public override string OperationName
			{
				get { return LoadActiveSyncPolicyOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				string[] recipientPaths = ExtractRecipientPaths(arguments);
				ExchangeQueriesHelper exchangeQueries = GetExchangeQueries(context);

				IAdmObjectReference[] mobilePolicies = exchangeQueries.GetMobileDevicesMailboxPolicies(recipientPaths);
				if (mobilePolicies == null)
				{
					return null;
				}

				List<ListBoxItem> result = this.GetResultList(mobilePolicies);
				return result;
			}

			protected override ListBoxItem CreateListBoxItem(IAdmObjectReference objectReference)
			{
				ListBoxItem item = base.CreateListBoxItem(objectReference);
				DirectoryObjectReference reference = new DirectoryObjectReference(objectReference);

				// Three custom boolean attributes map to three displayed flags: Boolean3 to
				// non-provisionable devices allowed, Boolean2 to device password required, and
				// Boolean1 to default policy.
				bool npdAllowed = reference.GetPropertyValue<bool>("adm-CustomAttributeBoolean3");
				item.Properties.Add(NonProvisionableDeviceAllowedPropertyName, npdAllowed ?
					Strings.Yes : Strings.No);

				bool passwordRequired = reference.GetPropertyValue<bool>("adm-CustomAttributeBoolean2");
				item.Properties.Add(DevicePasswordRequiredPropertyName, passwordRequired ?
					Strings.Yes : Strings.No);

				bool defaultPolicy = reference.GetPropertyValue<bool>("adm-CustomAttributeBoolean1");
				item.Properties.Add(DefaultPropertyName, defaultPolicy ?
					Strings.Yes : Strings.No);

				item.IconPath = GetIconPath("msExchActiveSyncPolicy");

				return item;
			}
		}

		private class LoadDialPlanExecutor : BaseExecutor
		{
			public override string OperationName
			{
				get { return LoadDialPlanOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				string[] recipientPaths = ExtractRecipientPaths(arguments);
				ExchangeQueriesHelper exchangeQueries = GetExchangeQueries(context);

				IAdmObjectReference[] exchangeUMDialPlans = exchangeQueries.GetExchangeUMDialPlans(recipientPaths);
				if (exchangeUMDialPlans == null)
				{
					return null;
				}

				List<ListBoxItem> result = this.GetResultList(exchangeUMDialPlans);
				return result;
			}

			protected override ListBoxItem CreateListBoxItem(IAdmObjectReference admObjectReference)
			{
				ListBoxItem item = base.CreateListBoxItem(admObjectReference);
				DirectoryObjectReference reference = new DirectoryObjectReference(admObjectReference);

				// The digit count is stored as an int, not a string, unlike the Yes/No flags of
				// the policy executors.
				int digits = reference.GetPropertyValue<int>("msExchUMNumberingPlanDigits");
				item.Properties.Add(DigitsPropertyName, digits);

				string phoneContext = reference.GetPropertyValue<string>("msExchUMPhoneContext");
				// A phone context is added only when it is non-empty. In that case it also
				// replaces the item Value; otherwise Value stays as the ListBoxItem constructor
				// set it.
				if (!string.IsNullOrEmpty(phoneContext))
				{
					item.Properties.Add(PhoneContextPropertyName, phoneContext);
					item.Value = phoneContext;
				}

				item.IconPath = GetIconPath("msExchUMDialPlan");

				return item;
			}
		}

		private class LoadUMMailboxPolicies : BaseExecutor
		{
			public override string OperationName
			{
				get { return LoadUMMailboxPoliciesOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// When true, the query is asked to filter UM mailbox policies by their associated
				// dial plan; the filtering itself happens inside ExchangeQueriesHelper.
				bool filterByAssociatedDialPlan = GetArgument<bool>(arguments,
					FilterPoliciesByDialPlan, true);

				string[] recipientPaths = ExtractRecipientPaths(arguments);
				ExchangeQueriesHelper exchangeQueries = GetExchangeQueries(context);
				IAdmObjectReference[] umMailboxPolicies = exchangeQueries
					.GetUMMailboxPolicies(recipientPaths, filterByAssociatedDialPlan);

				if (umMailboxPolicies == null)
				{
					return null;
				}

				List<ListBoxItem> result = this.GetResultList(umMailboxPolicies);
				return result;
			}

			protected override ListBoxItem CreateListBoxItem(IAdmObjectReference objectReference)
			{
				ListBoxItem item = base.CreateListBoxItem(objectReference);
				DirectoryObjectReference reference = new DirectoryObjectReference(objectReference);

				// The dial plan link is parsed as a distinguished name, and only the object name
				// taken from it is shown, not the full path.
				string dialPlanPath = reference.GetPropertyValue<string>("msExchUMMailboxPolicyDialPlanLink");
				DN dialPlanDn = new DN(dialPlanPath);
				string dialPlanDisplayName = AdsiHelper.ExtractObjectName(dialPlanDn);
				item.Properties.Add(AssociatedDialPlanPropertyName, dialPlanDisplayName);

				// These three numeric settings are stored as ints, under the dialPlanType,
				// extNumbDigits and minPinLength keys.
				int dialPlanType = reference.GetPropertyValue<int>("msExchUMDialPlanURIType");
				item.Properties.Add(DialPlanTypePropertyName, dialPlanType);

				int extNumberDigits = reference.GetPropertyValue<int>("msExchUMNumberingPlanDigits");
				item.Properties.Add(ExtNumberDigitsPropertyName, extNumberDigits);

				int minPinLength = reference.GetPropertyValue<int>("msExchUMPinPolicyMinPasswordLength");
				item.Properties.Add(MinPinLengthPropertyName, minPinLength);

				item.IconPath = GetIconPath("msExchRecipientPolicy");

				return item;
			}
		}

		/// <summary>
		/// Unlike the other executors, this one does not use ExchangeQueriesHelper or BaseExecutor.
		/// It binds to managed domains and Exchange servers directly and builds its items itself.
		/// </summary>
		private class LoadMailboxDatabasesOperation : CallbackRequestOperationExecutor
		{
			public override string OperationName
			{
				get { return LoadMailboxDatabasesOperationName; }
			}

			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}

				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				string[] recipientPaths = ExtractRecipientPaths(arguments);

				IList<ManagedDomain> recipientDomains = GetRecipientDomains(recipientPaths, context);

				List<ExchangeServer> servers = GetExchangeServers(recipientDomains, context);

				// Items are listed server by server, and within a server in database order. Each
				// item uses the database path as its id and the database name as its text. The
				// list is empty, never null, when no server or database is found.
				List<ListBoxItem> result = new List<ListBoxItem>();
				foreach (var server in servers)
				{ 
					foreach (var db in server.MailboxStorageDatabases)
					{ 
						ListBoxItem item = new ListBoxItem(db.Path, db.DatabaseName);

						item.Properties.Add(ServerDisplayNamePropertyName, server.FullDisplayName);

						item.IconPath = "Images/mailbox.storage.png";

						result.Add(item);
					}
				}

				return result;
			}

			/// <summary>
			/// Maps recipient paths to the managed domains worth searching. With no paths, every
			/// domain the cache returns from GetDomains(true) is used, and status is checked later
			/// in GetExchangeServers. With paths, only operating domains are kept, each at most
			/// once.
			/// </summary>
			private static IList<ManagedDomain> GetRecipientDomains(string[] recipientPaths, 
				IHttpContext context)
			{ 
				ManagedDomainCache domainCache = new ManagedDomainCache(context);

				if ((recipientPaths == null) || (recipientPaths.Length == 0))
				{
					return domainCache.GetDomains(true);
				}

				HashSet<string> usedDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				List<ManagedDomain> result = new List<ManagedDomain>(usedDomains.Count);
				foreach (string path in recipientPaths)
				{
					// A failure while resolving one path drops only that path, so the others still
					// contribute their domains.
					try
					{
						string domainName = GetRecipientDomainName(path, context);
						// Duplicates are caught before the cache lookup, so three paths in two
						// domains cause only two GetDomain calls, even for a domain that is then
						// dropped as not operating.
						if (usedDomains.Contains(domainName))
						{
							continue;
						}
						usedDomains.Add(domainName);

						ManagedDomain domain = domainCache.GetDomain(domainName);

						if (domain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
						{
							result.Add(domain);
						}
					}
					catch (Exception)
					{
					}
				}

				return result;
			}

			/// <summary>
			/// A path whose type is already DN is used as it stands; any other path is first bound
			/// so that the directory's own ADsPath can be used.
			/// </summary>
			private static string GetRecipientDomainName(string recipientPath, IHttpContext context)
			{ 
				AdsPath filePath = new AdsPath(recipientPath);
				if (filePath.PathType != AdsPathType.DN)
				{
					IAdmTop recipientTop = AdmObjectFactory.GetObject<IAdmTop>(recipientPath, context,
						default(ADS_AUTHENTICATION_ENUM));
					// normalize path (e.g. port 389 not given => "LDAP://dc/DC=adm" => "LDAP://dc:389/DC=adm")
					filePath = new AdsPath(recipientTop.ADsPath);
				}

				// The domain name is derived from the possibly normalized path, so paths written
				// differently for the same domain give the same name for the case-insensitive
				// duplicate check.
				return AdsiHelper.GetObjectDomain(filePath);
			}

			/// <summary>
			/// Collects Exchange servers from every operating, Exchange-enabled domain in the list.
			/// A server returned by several domains is kept only once, in the order in which it was
			/// first found.
			/// </summary>
			private static List<ExchangeServer> GetExchangeServers(IList<ManagedDomain> recipientDomains,
				IHttpContext context)
			{ 
				HashSet<string> processedServers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				List<ExchangeServer> result = new List<ExchangeServer>();

				foreach (ManagedDomain domain in recipientDomains)
				{
					// This status check matters for the all-domains branch of GetRecipientDomains,
					// which does not filter by status itself.
					if (domain.Status != ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
					{
						continue;
					}

					if (!domain.IsExchangeSupported)
					{
						continue;
					}

					// The cast assumes that binding an Exchange-supported managed domain yields an
					// object that also implements the Exchange operations interface.
					IAdmManagedDomainExchangeOps domainExchangeOps = 
						(IAdmManagedDomainExchangeOps)domain.BindToObject(context);

					IAdmObjects servers = domainExchangeOps.FindAvailableExchangeServers();
					int servCnt = servers.Count;
					for (int i = 0; i < servCnt; ++i)
					{
						IAdmExchangeServer server = (IAdmExchangeServer)servers.GetObject(i);

						// HashSet.Add returns false for an ADsPath already seen (compared ignoring
						// case), which skips servers already added from an earlier domain.
						if (!processedServers.Add(server.ADsPath))
						{
							continue;
						}

						var es = new ExchangeServer(server);
						result.Add(es);
					}
				}

				return result;
			}
		}
	}
}
