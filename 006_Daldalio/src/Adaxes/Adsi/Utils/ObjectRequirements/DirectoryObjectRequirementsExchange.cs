/*
 * Builds the allowed domains and the per-domain search criteria that limit which directory objects
 * may be picked for an Exchange-related property. The constructor picks one criteria factory from
 * the requirements target and wraps the managed domains in a per-domain Exchange organization-type
 * cache. Create branches on whether exactly one domain is in scope and whether that domain is
 * Azure AD or on-premises. For on-premises targets, GetAllowedDomainsForOnPrem runs before
 * CreateCriteriaForDomain because it may overwrite cached organization types that
 * CreateCriteriaForDomain then reads. ExchangeCriteriaBuilder supplies the per-type filters that
 * every criteria set is built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
	internal class DirectoryObjectRequirementsExchange:DirectoryObjectRequirementsBase
	{
		#region Constructors

		public DirectoryObjectRequirementsExchange(AdmDirectoryObjectRequirementsArgs args)
			: base(args)
		{
			ExceptionHelper.ThrowIfNull(args, "args");

			// Cache over ManagedDomains.Domains; every later organization-type lookup goes through
			// it, so values set with Set win over the domain's own types.
			organizationTypes = new ExchangeOrganizationTypes(ManagedDomains.Domains);
			// The factory is fixed for the lifetime of this instance; an unmapped target makes
			// CreateFactory throw NotSupportedException, so construction fails.
			factory = CreateFactory(args.Target);
		}



		#endregion

		public override AdmDirectoryObjectRequirements Create()
		{
			AdmDirectoryObjectRequirements result = new AdmDirectoryObjectRequirements();

			// With one target domain, AllowedDomains and DefaultCriteria are filled; with several,
			// only DomainCriteria is filled, covering every managed domain.
			if(Domains.Count == 1)
			{
				string targetDomain = Domains.ElementAt(0);
				result.DefaultDomain = targetDomain;

				// Azure AD target: the allowed domains are the target itself plus the managed
				// on-premises domains synced to it.
				if(ManagedDomains.GetDomainType(targetDomain) == DirectoryType.AzureAD)
				{
					result.AllowedDomains.Add(targetDomain);

					var syncedOnPremDomains = GetSyncedOnPremDomains(targetDomain);
					if(!syncedOnPremDomains.IsNullOrEmpty())
						result.AllowedDomains.AddRange(syncedOnPremDomains);

					var defaultAzureCriteria = factory.Create(DirectoryType.AzureAD);
					// Only factories with LocalUpdateIfSynced (delivery restrictions
					// sender/approver and moderator) widen the criteria when the object itself is
					// synced from on-premises.
					if(factory.LocalUpdateIfSynced && Object != null && AzureOps.IsSynced(Object))
						defaultAzureCriteria = CriteriaOps.AddCriteriaForSyncedAzureObjects(Object, defaultAzureCriteria, ManagedDomains);

					result.DefaultCriteria = defaultAzureCriteria;
					// The same criteria instance is both the default and the target domain's
					// entry.
					result.DomainCriteria[targetDomain] = defaultAzureCriteria;

					if(!syncedOnPremDomains.IsNullOrEmpty())
					{
						Criteria syncedOnPremCriteria = factory.CreateNoExchange(); // mail parameter is populated on premises
						// One criteria instance is built and then shared by every synced
						// on-premises domain.
						syncedOnPremCriteria = CriteriaOps.ExcludeNotSyncedToAzure(syncedOnPremCriteria);

						foreach(var syncedDomain in syncedOnPremDomains)
							result.DomainCriteria[syncedDomain] = syncedOnPremCriteria;
					}
				}
				else
				{
					// Uses the single object's recipient location as one flag; without it, the
					// domain's cached organization types, which may hold several flags.
					ADM_EXCHANGE_ORGTYPE_ENUM orgType = GetOnPremRecipientLocation(targetDomain);

					IList<string> allowedOnPremDomains;
					IList<string> allowedAzureDomains;
					GetAllowedDomainsForOnPrem(targetDomain, orgType, out allowedOnPremDomains, out allowedAzureDomains);

					// AllowedDomains ends up holding on-premises domains first, then Azure
					// domains; either list may be null or empty.
					result.AllowedDomains.Clear();
					if(!allowedOnPremDomains.IsNullOrEmpty())
						result.AllowedDomains.AddRange(allowedOnPremDomains);
					if(!allowedAzureDomains.IsNullOrEmpty())
						result.AllowedDomains.AddRange(allowedAzureDomains);

					ADM_EXCHANGERECIPIENTLOCATION_ENUM curLocation;
					// Priority is External, then Exchange Online, then on-premises, so a value of
					// ONPREMISE|EXCHANGEONLINE yields the Exchange Online location; no matching
					// flag falls back to External.
					if((orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL) != 0)
						curLocation = ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXTERNAL;
					else if((orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) != 0)
						curLocation = ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE;
					else if((orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE) != 0)
						curLocation = ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE;
					else
						curLocation = ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXTERNAL;

					// The target domain is always treated as being in its own forest.
					var defaultCriteria = CreateCriteriaForDomain(targetDomain, DirectoryType.OnPremise, curLocation, true);
					result.DefaultCriteria = defaultCriteria;
					result.DomainCriteria[targetDomain]= defaultCriteria;

					// The target is skipped so that its default entry set above is not replaced;
					// the other domains count as same-forest only when the forest list contains
					// them, compared case-insensitively.
					if(allowedOnPremDomains != null)
					{
						var forestDomains = ManagedDomains.GetDomainsFromSameForest(targetDomain);
						var forestDomainsLst = forestDomains==null ? null : forestDomains.ToList();
						foreach(var domain in allowedOnPremDomains)
						{
							if(!domain.Equals(targetDomain, StringComparison.OrdinalIgnoreCase))
							{
								bool sameForest = forestDomainsLst != null && forestDomainsLst.Contains(domain, StringComparer.OrdinalIgnoreCase);
								var targetDomainCriteria = CreateCriteriaForDomain(domain, DirectoryType.OnPremise, curLocation, sameForest);
								result.DomainCriteria[domain] = targetDomainCriteria;
							}
						}
					}
					
					// Azure domains get the factory's full criteria, narrowed by
					// CriteriaOps.ExcludeNotSyncedToAzure only when the recipient location is
					// Exchange Online.
					if(allowedAzureDomains != null)
					{
						foreach(var domain in allowedAzureDomains)
						{
							var targetDomainCriteria = factory.Create(DirectoryType.AzureAD);

							if(curLocation == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE)
								targetDomainCriteria = CriteriaOps.ExcludeNotSyncedToAzure(targetDomainCriteria);

							result.DomainCriteria[domain] = targetDomainCriteria;
						}
					}
				}
			}
			else
			{
				// sameForest holds only when all requested domains fall into exactly one forest;
				// location NONE and DirectoryType.None let CreateCriteriaForDomain add Azure and
				// external parts freely.
				var forests = ManagedDomains.GetForests(Domains);
				var targetForest = forests.Count == 1 ? forests.ElementAt(0) : null;
				foreach(var di in ManagedDomains.Domains.Values)
				{
					bool sameForest = !string.IsNullOrEmpty(targetForest) && di.Forest.Equals(targetForest, StringComparison.OrdinalIgnoreCase);
					var criteria = CreateCriteriaForDomain(di.Name, DirectoryType.None, ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_NONE, sameForest);
					result.DomainCriteria[di.Name] = criteria;
				}
			}

			return result;
		}

		#region Factories

		/// <summary>
		/// Create gives the criteria for domains with an Exchange organization; CreateNoExchange
		/// gives mail-attribute based criteria for domains without one or for Azure-synced parts;
		/// LocalUpdateIfSynced gates the synced-object handling in Create and
		/// GetSyncedOnPremDomains.
		/// </summary>
		private interface IFactory
		{
			bool LocalUpdateIfSynced { get; }
			Criteria Create(DirectoryType directoryType);
			Criteria CreateNoExchange();
		}

		/// <summary>
		/// Ignores the directory type; the same criteria are returned for Azure AD and on-premises
		/// domains.
		/// </summary>
		private class DefaultFactory : IFactory
		{
			#region IFactory Members

			public virtual bool LocalUpdateIfSynced
			{
				get { return false; }
			}

			public Criteria Create(DirectoryType directoryType)
			{
				return ExchangeCriteriaBuilder.Default();
			}

			public Criteria CreateNoExchange()
			{
				return ExchangeCriteriaBuilder.DefaultNoExchange();
			}

			#endregion
		}

		/// <summary>
		/// Same criteria as DefaultFactory; only enables the synced-object handling.
		/// </summary>
		private class DeliveryRestrictionsSenderFactory : DefaultFactory
		{
			public override bool LocalUpdateIfSynced
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Passes the directory type on so that Azure AD domains exclude Microsoft 365 groups.
		/// </summary>
		private class TrusteeFactory : IFactory
		{
			#region IFactory Members

			public bool LocalUpdateIfSynced
			{
				get { return false; }
			}

			public Criteria Create(DirectoryType directoryType)
			{
				return ExchangeCriteriaBuilder.Trustee(directoryType);
			}

			public Criteria CreateNoExchange()
			{
				return ExchangeCriteriaBuilder.TrusteeNoExchange();
			}

			#endregion
		}

		/// <summary>
		/// Moderators are limited to users, contacts and linked mailboxes, with the synced-object
		/// handling enabled.
		/// </summary>
		private class MessageApprovalModeratorFactory : IFactory
		{
			#region IFactory Members

			public bool LocalUpdateIfSynced
			{
				get { return true; }
			}

			public Criteria Create(DirectoryType directoryType)
			{
				return ExchangeCriteriaBuilder.MessageApprovalModerator();
			}

			public Criteria CreateNoExchange()
			{
				return ExchangeCriteriaBuilder.MessageApprovalModeratorNoExchange();
			}

			#endregion
		}

		/// <summary>
		/// Trustee criteria with on-premises groups limited to universal ones.
		/// </summary>
		private class DelegationSendOnBehalfFactory : IFactory
		{
			#region IFactory Members

			public bool LocalUpdateIfSynced
			{
				get { return false; }
			}

			public Criteria Create(DirectoryType directoryType)
			{
				return ExchangeCriteriaBuilder.DelegationSendOnBehalf(directoryType);
			}

			public Criteria CreateNoExchange()
			{
				return ExchangeCriteriaBuilder.DelegationSendOnBehalfNoExchange();
			}

			#endregion
		}

		/// <summary>
		/// The target is cast to the Exchange-specific enum; several targets share one factory, for
		/// example all four trustee targets map to TrusteeFactory.
		/// </summary>
		private static IFactory CreateFactory(DirectoryObjectRequirementsTarget target)
		{
			switch((ExchangeObjectRequirementsTarget) target)
			{
				case ExchangeObjectRequirementsTarget.Default:
				case ExchangeObjectRequirementsTarget.RecipientType:
				case ExchangeObjectRequirementsTarget.Photo:
					return new DefaultFactory();

				case ExchangeObjectRequirementsTarget.DeliveryRestrictionsSenderOrApprover:
					return new DeliveryRestrictionsSenderFactory();

				case ExchangeObjectRequirementsTarget.TrusteeSendAs:
				case ExchangeObjectRequirementsTarget.TrusteeSendOnBehalf:
				case ExchangeObjectRequirementsTarget.TrusteeFullMailboxAccess:
				case ExchangeObjectRequirementsTarget.TrusteeSecondaryFullMailboxAccess:
					return new TrusteeFactory();

				case ExchangeObjectRequirementsTarget.DelegationSendOnBehalf:
					return new DelegationSendOnBehalfFactory();

				case ExchangeObjectRequirementsTarget.MessageApprovalModerator:
					return new MessageApprovalModeratorFactory();
			}

			throw new NotSupportedException();
		}

		#endregion

		/// <summary>
		/// ORs up to three parts chosen from the domain's organization-type flags: the factory's
		/// full criteria, its no-Exchange criteria, and external users. Example: flags
		/// ONPREMISE|EXTERNAL, location on-premises, sameForest true gives only the full part; with
		/// sameForest false the external user part is added too.
		/// </summary>
		private Criteria CreateCriteriaForDomain(string domain, DirectoryType targetDomainType, ADM_EXCHANGERECIPIENTLOCATION_ENUM location, bool sameForest)
		{
			ADM_EXCHANGE_ORGTYPE_ENUM orgType = organizationTypes.Get(domain);

			// Domains without an Exchange organization return here, so the Exchange Online
			// narrowing at the end is not applied to them.
			if(orgType == ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE)
				return factory.CreateNoExchange();

			bool onPremises = false,
				 azure = false,
				 external = false;

			if((orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE) != 0)
			{
				onPremises = true;
				// The no-Exchange part is added for an on-premises organization only when the
				// caller did not pass OnPremise, which in Create happens only in the multi-domain
				// branch.
				if(targetDomainType != DirectoryType.OnPremise && ManagedDomains.AnySyncedAzureDomainManaged(domain))
					azure = true;
			}
			if((orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL) != 0)
				external = location == ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXTERNAL || // Object picker is not used default value is "Both"
					!sameForest || (orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE) == 0;

			// Exchange Online: Azure AD domains and recipients located on-premises use the full
			// criteria; everything else uses the no-Exchange part.
			if((orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) != 0)
			{
				if(ManagedDomains.GetDomainType(domain) == DirectoryType.AzureAD)
					onPremises = true;
				else if(ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE == location)
					onPremises = true;
				else
					azure = true;
			}

			// The domain's own type, not targetDomainType, is what the trustee and delegation
			// factories receive.
			var domainType = ManagedDomains.GetDomainType(domain);
			Criteria criteriaOnPremises = onPremises ? factory.Create(domainType) : null;
			Criteria criteriaAzure = azure ? factory.CreateNoExchange() : null;
			Criteria criteriaExternal = external ? ExchangeCriteriaBuilder.ExternalExchange() : null;
			// When the flags select no part, for example a flag combination outside the three
			// checked bits, MergeOr gets three nulls and the fallback below applies.
			Criteria result = CriteriaOps.MergeOr(criteriaOnPremises, criteriaAzure, criteriaExternal);

			if(result == null)
				result = factory.CreateNoExchange();

			// Narrowing applies only to on-premises domains when the recipient lives in Exchange
			// Online.
			if(domainType == DirectoryType.OnPremise && ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE == location)
				result = CriteriaOps.ExcludeNotSyncedToAzure(result);

			return result;
		}

		/// <summary>
		/// Maps a known recipient location to a single organization-type flag; an unknown location
		/// uses the domain's cached types, and any other enum value gives NONE.
		/// </summary>
		private ADM_EXCHANGE_ORGTYPE_ENUM GetOnPremRecipientLocation(string domain)
		{
			switch(GetRecipientLocation())
			{
				case ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE:
					return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_ONPREMISE;

				case ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE:
					return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE;

				case ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_EXTERNAL:
					return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL;

				case ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_NONE:
					return organizationTypes.Get(domain);
			}

			return ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;
		}

		private ADM_EXCHANGERECIPIENTLOCATION_ENUM GetRecipientLocation()
		{
			// A location exists only for a single bound object whose ADSI object implements
			// IAdmExchangeMailOps2.
			if(!SingleObject || Object == null)
				return ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_NONE;

			var ops = Object as IAdmExchangeMailOps2;
			if(ops == null)
				return ADM_EXCHANGERECIPIENTLOCATION_ENUM.ADM_EXCHANGERECIPIENTLOCATION_NONE;

			return ops.RecipientLocation;
		}

		/// <summary>
		/// Three cases: Exchange Online, external Exchange, or plain on-premises forest domains;
		/// resultOnPrem may come back null, resultAzure never does.
		/// </summary>
		private void GetAllowedDomainsForOnPrem(string domain, ADM_EXCHANGE_ORGTYPE_ENUM orgType,
			out IList<string> resultOnPrem,
			out IList<string> resultAzure)
		{
			bool isOnline = (orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) != 0;
			bool isExternal = (orgType & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXTERNAL) != 0;

			string azureDomain = isOnline ? GetAzureDomainForExchangeOnlineObject() : null;

			if(isOnline)
			{
				if(!string.IsNullOrEmpty(azureDomain))
				{
					// Domains synced to the tenant's Azure domain are marked as Exchange Online in
					// the cache, so CreateCriteriaForDomain treats them as Exchange Online
					// whatever their own types are.
					resultOnPrem = GetSyncedOnPremDomains(azureDomain);

					if(!resultOnPrem.IsNullOrEmpty())
						organizationTypes.Set(resultOnPrem, ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE);
				}
				else
					resultOnPrem = GetOnPremDomainsWithExchangeOnline();
			}
			else if(isExternal)
			{
				// Related domains, minus the domain itself, are collected and then the domain is
				// appended, so it appears exactly once; with no related domains the list holds
				// only the domain.
				resultOnPrem = GetDomainsForExternalExchange(domain)?.ToList() ?? [];
				resultOnPrem.Add(domain);
			}
			else
				resultOnPrem = ManagedDomains.GetDomainsFromSameForest(domain).ToList();

			// Azure domains are added only for Exchange Online: the tenant's domain when found, or
			// every Azure domain when several objects are edited.
			resultAzure = new List<string>();

			if(isOnline)
			{
				if(!string.IsNullOrEmpty(azureDomain))
					resultAzure.Add(azureDomain);
				else
				{
					// A single object whose tenant cannot be resolved gets no Azure domains.
					if(!SingleObject)
					{
						foreach(var azureDomainName in ManagedDomains.GetAzureDomains())
							resultAzure.Add(azureDomainName);
					}
				}
			}
		}

		/// <summary>
		/// Resolves the object's tenant through the adm-AssociatedO365Tenant attribute and returns
		/// the name of the operating Azure AD domain whose GUID equals the tenant ID, or null at
		/// any missing step.
		/// </summary>
		private string GetAzureDomainForExchangeOnlineObject()
		{
			if(!SingleObject || Object == null)
				return null;

			var associatedTenant = AdsiHelper.GetAttributeValue<string>(Object, "adm-AssociatedO365Tenant", null, false);
			if(string.IsNullOrEmpty(associatedTenant))
				return null;

			var tenantPath = new AdsPath("Adaxes:", null, associatedTenant);

			IAdmObject tenantObj;
			try
			{
				// One specific COM error while binding yields null; any other exception propagates
				// to the caller.
				tenantObj = AdmObjectBinder.BindToConfigurationObject(tenantPath);
			}
			catch(System.Runtime.InteropServices.COMException ex) when(ex.ErrorCode == ComHresult.FromWin32(8240))
			{
				return null;
			}

			if(tenantObj is not IAdmM365Tenant tenant)
				return null;

			Guid tenantId = tenant.TenantId;

			// Only a domain in operating status counts, so a tenant whose domain is not operating
			// gives null.
			var azureDomainTenant = ManagedDomains.Domains.Values.FirstOrDefault(
				di => di.DomainType == DirectoryType.AzureAD &&
					tenantId == new Guid(di.Guid) &&
					di.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING);

			if(azureDomainTenant == null)
				return null;

			return azureDomainTenant.Name;
		}

		/// <summary>
		/// Returns null instead of an empty list when no on-premises domain has Exchange Online;
		/// Create checks for null before using the list.
		/// </summary>
		private IList<string> GetOnPremDomainsWithExchangeOnline()
		{
			List<string> lst = null;

			foreach(var di in ManagedDomains.Domains.Values)
				if(di.DomainType == DirectoryType.OnPremise && (di.AvailableExchangeOrganizationTypes & ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_EXCHANGEONLINE) != 0)
				{
					if(lst == null)
						lst = new List<string>();

					lst.Add(di.Name);
				}

			return lst;
		}

		/// <summary>
		/// Returns null when there are no related domains; otherwise a lazily filtered sequence
		/// without the domain itself, compared case-insensitively.
		/// </summary>
		private static IEnumerable<string> GetDomainsForExternalExchange(string domain)
		{
			var relatedDomains = ExchangeQueries.GetRelatedDomainsForMasterAccount(domain);

			int count = relatedDomains.IsNullOrEmpty() ? 0 : relatedDomains.Length;

			return count > 0 ? relatedDomains.Where(d => !d.Equals(domain, StringComparison.OrdinalIgnoreCase)) : null;
		}

		/// <summary>
		/// Returns null rather than an empty list when the domain is unmanaged, has no synced
		/// domains, or none passes the filters.
		/// </summary>
		private IList<string> GetSyncedOnPremDomains(string domain)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domain, "domain");

			HashSet<string> onPremDomainsSyncedWithCurrentAzureObject = null;

			// For factories with LocalUpdateIfSynced and a synced object, only domains from the
			// forest the object is synced with are kept; otherwise every synced domain is a
			// candidate.
			if(factory.LocalUpdateIfSynced && Object != null && AzureOps.IsSynced(Object))
			{
				var synchronizedDomains = ManagedDomains.GetDomainsFromForestAzureObjectSyncedWith(Object);
				if(synchronizedDomains != null)
				{
					onPremDomainsSyncedWithCurrentAzureObject =
						new HashSet<string>(synchronizedDomains, StringComparer.OrdinalIgnoreCase);
				}
			}

			IAdmManagedDomainInfo azureManagedDomainInfo;
			if(!ManagedDomains.Domains.TryGetValue(domain, out azureManagedDomainInfo))
				return null;

			if(azureManagedDomainInfo.SyncedDomainNames.IsNullOrEmpty())
				return null;

			List<string> result = null;

			foreach(var syncedDomain in azureManagedDomainInfo.SyncedDomainNames)
			{
				if(onPremDomainsSyncedWithCurrentAzureObject == null || onPremDomainsSyncedWithCurrentAzureObject.Contains(syncedDomain))
				{
					// the object can be synced only with on-premise domain managed by Adaxes
					bool syncedDomainIsManaged = ManagedDomains.Domains.ContainsKey(syncedDomain);

					if(syncedDomainIsManaged)
					{
						if(result == null)
							result = new List<string>();

						result.Add(syncedDomain);
					}
				}
			}

			return result;
		}

		private readonly IFactory factory;
		private readonly ExchangeOrganizationTypes organizationTypes;

		/// <summary>
		/// Case-insensitive memo of organization types; a domain missing from the managed domains
		/// is cached as NONE on first lookup.
		/// </summary>
		private class ExchangeOrganizationTypes
		{
			public ExchangeOrganizationTypes(Dictionary<string, IAdmManagedDomainInfo> managedDomains)
			{
				ExceptionHelper.ThrowIfNull(managedDomains, "managedDomains");
				this.managedDomains = managedDomains;
			}

			public ADM_EXCHANGE_ORGTYPE_ENUM Get(string domain)
			{
				ADM_EXCHANGE_ORGTYPE_ENUM result;

				if(map.TryGetValue(domain, out result))
					return result;

				IAdmManagedDomainInfo di;

				result = managedDomains.TryGetValue(domain, out di) ?
							di.AvailableExchangeOrganizationTypes :
							ADM_EXCHANGE_ORGTYPE_ENUM.ADM_EXCHANGE_ORGTYPE_NONE;

				map[domain] = result;

				return result;
			}

			/// <summary>
			/// Overrides the cached value; later Get calls return it instead of the domain's own
			/// types.
			/// </summary>
			public void Set(IEnumerable<string> domains, ADM_EXCHANGE_ORGTYPE_ENUM orgType)
			{
				foreach(var domain in domains)
					map[domain] = orgType;
			}

			private readonly Dictionary<string, IAdmManagedDomainInfo> managedDomains;
			private readonly Dictionary<string, ADM_EXCHANGE_ORGTYPE_ENUM> map = new Dictionary<string, ADM_EXCHANGE_ORGTYPE_ENUM>(StringComparer.OrdinalIgnoreCase);
		}

		#region ExchangeCriteriaBuilder
		/// <summary>
		/// Each method fills a Criteria with one filter per object type; the NoExchange variants
		/// test the mail attribute where the Exchange variants test adm-SearchAttr attributes.
		/// </summary>
		protected static class ExchangeCriteriaBuilder
		{
			public static Criteria Default()
			{
				var criteria = new Criteria();

				AddUserMailboxesAndMailEnabledUsers(criteria, "any");

				// Groups and dynamic lists are added through Criteria.AddType directly, so the
				// private AddType's group exclusions do not apply here.
				criteria.AddType("group", new SimpleCriteriaItem {Property = "adm-SearchAttrGroupType", Operator = "eq", Values = {"mail-enabled"}});
				AddMailEnabledContacts(criteria);
				criteria.AddType("adm-RoomMailbox");
				criteria.AddType("adm-EquipmentMailbox");
				criteria.AddType("adm-LinkedMailbox");
				criteria.AddType("msExchDynamicDistributionList", new SimpleCriteriaItem {Property = "adm-SearchAttrMailEnabled", Operator = "eq", Values = {true}});

				return criteria;
			}

			/// <summary>
			/// Goes through the private AddType, so users get the cn filter and groups get the
			/// recipient-type exclusions on top of the mail check.
			/// </summary>
			public static Criteria DefaultNoExchange()
			{
				var criteria = new Criteria();

				AddType(criteria, "user", null);
				AddTypeWithEmail(criteria, "group");
				AddTypeWithEmail(criteria, "contact");
				AddType(criteria, "adm-RoomMailbox", null);
				AddType(criteria, "adm-EquipmentMailbox", null);
				AddType(criteria, "adm-LinkedMailbox", null);
				AddTypeWithEmail(criteria, "msExchDynamicDistributionList");

				return criteria;
			}

			/// <summary>
			/// Users with mailbox type "user" or mail-enabled, mail-enabled security groups, and
			/// linked mailboxes.
			/// </summary>
			public static Criteria Trustee(DirectoryType directoryType)
			{
				var criteria = new Criteria();

				AddUserMailboxesAndMailEnabledUsers(criteria, "user");
				AddGroupsNoM365(criteria, "mail-enabled security", directoryType);
				AddType(criteria, "adm-LinkedMailbox", null);

				return criteria;
			}

			/// <summary>
			/// Users with any mailbox type except shared, security groups that have a mail value,
			/// and linked mailboxes.
			/// </summary>
			public static Criteria TrusteeNoExchange()
			{
				var criteria = new Criteria();
				AddUsersNotSharedMailboxes(criteria);
				AddSecurityGroupsWithEmail(criteria);
				AddType(criteria, "adm-LinkedMailbox", null);
				return criteria;
			}

			public static Criteria MessageApprovalModerator()
			{
				var criteria = new Criteria();

				AddUserMailboxesAndMailEnabledUsers(criteria, "any");
				AddMailEnabledContacts(criteria);
				AddType(criteria, "adm-LinkedMailbox", null);

				return criteria;
			}

			public static Criteria MessageApprovalModeratorNoExchange()
			{
				var criteria = new Criteria();

				AddType(criteria, "user", null);
				AddTypeWithEmail(criteria, "contact");
				AddType(criteria, "adm-LinkedMailbox", null);

				return criteria;
			}

			/// <summary>
			/// On-premises domains additionally require universal groups; other directory types
			/// keep the trustee group filter unchanged.
			/// </summary>
			public static Criteria DelegationSendOnBehalf(DirectoryType directoryType)
			{
				var criteria = Trustee(directoryType);

				if(directoryType == DirectoryType.OnPremise)
					ExcludeNotUniversalGroups(criteria);

				return criteria;
			}

			/// <summary>
			/// Unlike DelegationSendOnBehalf, the universal-group requirement is applied regardless
			/// of directory type.
			/// </summary>
			public static Criteria DelegationSendOnBehalfNoExchange()
			{
				var criteria = TrusteeNoExchange();
				ExcludeNotUniversalGroups(criteria);
				return criteria;
			}

			/// <summary>
			/// Any user, with no attribute filter.
			/// </summary>
			public static Criteria ExternalExchange()
			{
				return new Criteria().AddType("user");
			}

			/// <summary>
			/// An object counts as having email if mail is not empty or some proxy address starts
			/// with "smtp:"; one filter instance is shared by the four filtered types.
			/// </summary>
			public static Criteria ObjectsWithEmail()
			{
				var emailFilter = new CompoundCriteriaItem
									{
										Items =
										{
											new SimpleCriteriaItem
											{
												Property =
													"mail",
												Operator = "empty",
												Values =
													{false}
											},
											new SimpleCriteriaItem
											{
												Property =
													"proxyAddresses",
												Operator = "startsWith",
												Values =
													{
														"smtp:"
													}
											}
										},
										LogicalOperator = LogicalOperator.Or
									};
				var result = new Criteria();
				AddType(result,  "user", emailFilter);
				AddType(result, "group", emailFilter);
				AddType(result, "contact", emailFilter);
				AddType(result, "msExchDynamicDistributionList", emailFilter);
				AddType(result, "adm-RoomMailbox", null);
				AddType(result, "adm-EquipmentMailbox", null);
				AddType(result, "adm-LinkedMailbox", null);
				return result;
			}

			/// <summary>
			/// ANDs the caller's item with a type-specific exclusion for users and groups. Example:
			/// a group with a mail filter becomes And(mail not empty,
			/// And(msExchRecipientDisplayType ne 17, msExchRecipientTypeDetails ne the excluded
			/// value)); other types get the caller's item unchanged.
			/// </summary>
			private static void AddType(Criteria criteria, string objectType, CriteriaItem item = null)
			{
				CriteriaItem exchangeOnlyObject = null;

				if(objectType.Equals("user", StringComparison.OrdinalIgnoreCase))
				{
					exchangeOnlyObject = new SimpleCriteriaItem { Property = "cn", Operator = "notStartsWith", Values = { (object)"HealthMailbox" } };
				}
				else if(objectType.Equals("group", StringComparison.OrdinalIgnoreCase))
				{
					exchangeOnlyObject = new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items =
					   {
						   new SimpleCriteriaItem { Property = "msExchRecipientDisplayType", Operator ="ne", Values = {17} },
						   new SimpleCriteriaItem { Property = "msExchRecipientTypeDetails", Operator = "ne", Values = {8796093022208L}} // ADS_RECIPIENT_TYPE_DETAILS::ADS_RECIPIENT_TYPE_EXCLUDED_FROM_ADDRESS_LISTS
                       }
					};
				}

				if(exchangeOnlyObject != null)
				{
					CriteriaItem andItem;
					if(item != null)
					{
						andItem = new CompoundCriteriaItem();
						((CompoundCriteriaItem)andItem).LogicalOperator = LogicalOperator.And;
						((CompoundCriteriaItem)andItem).Items.Add(item);
						((CompoundCriteriaItem)andItem).Items.Add(exchangeOnlyObject);
					}
					else
						andItem = exchangeOnlyObject;

					item = andItem;
				}

				criteria.AddType(objectType, item);
			}

			/// <summary>
			/// The filter requires a mail value to be present.
			/// </summary>
			private static void AddTypeWithEmail(Criteria criteria, string objectType)
			{
				AddType(criteria, objectType, new SimpleCriteriaItem { Property = "mail", Operator = "empty", Values = { false } });
			}

			/// <summary>
			/// Users match when their mailbox type equals mailboxType or they are mail-enabled;
			/// "any" and "user" are the values passed in this class.
			/// </summary>
			private static void AddUserMailboxesAndMailEnabledUsers(Criteria criteria, string mailboxType)
			{
				criteria.AddType("user", new CompoundCriteriaItem{ LogicalOperator = LogicalOperator.Or, Items =
					{
						new SimpleCriteriaItem {Property = "adm-SearchAttrMailboxType", Operator = "eq", Values = {mailboxType}},
						new SimpleCriteriaItem {Property = "adm-SearchAttrMailEnabled", Operator = "eq", Values = {true}}
					}});
			}

			private static void AddMailEnabledContacts(Criteria criteria)
			{
				criteria.AddType("contact",
					new CompoundCriteriaItem { Items = { new SimpleCriteriaItem { Property = "adm-SearchAttrMailEnabled", Operator = "eq", Values = { true } } } });
			}

			/// <summary>
			/// For Azure AD, Microsoft 365 groups are excluded on top of the group-type match.
			/// </summary>
			private static void AddGroupsNoM365(Criteria criteria, string groupType, DirectoryType directoryType)
			{
				var item = new CompoundCriteriaItem
				           	{
				           		LogicalOperator = LogicalOperator.And,
								Items = { new SimpleCriteriaItem { Property = "adm-SearchAttrGroupType", Operator = "eq", Values = { groupType } } }
				           	};
				if(directoryType == DirectoryType.AzureAD)
				{
					item.Add(new SimpleCriteriaItem { Property = "adm-SearchAttrGroupType", Operator = "ne", Values = { "microsoft 365" } });
				}
				criteria.AddType("group", item);
			}

			private static void AddUsersNotSharedMailboxes(Criteria criteria)
			{
				criteria.AddType("user",
					new CompoundCriteriaItem { Items = { new SimpleCriteriaItem { Property = "adm-SearchAttrMailboxType", Operator = "ne", Values = { "shared" } } } });
			}

			private static void AddSecurityGroupsWithEmail(Criteria criteria)
			{
				criteria.AddType("group",
					new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items =
                  {
                     new SimpleCriteriaItem { Property = "adm-SearchAttrGroupType", Operator = "eq", Values = { "security" } },
                     new SimpleCriteriaItem { Property = "mail", Operator = "empty", Values = { false } }
                  }
					});
			}

			/// <summary>
			/// Replaces the group entry with universal AND the previous group filter; with no
			/// previous entry, only the universal test remains.
			/// </summary>
			private static void ExcludeNotUniversalGroups(Criteria criteria)
			{
				var oldItem = criteria["group"];

				var newItem = new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.And,
					Items = { new SimpleCriteriaItem { Property = "adm-SearchAttrGroupType", Operator = "eq", Values = { "universal" } } }
				};
				if(oldItem != null)
					newItem.Add(oldItem);

				// The old entry is removed first so that the combined item replaces it.
				criteria.RemoveType("group");
				criteria.AddType("group", newItem);
			}
		}
		#endregion
	}
}
