/*
 * Resolves names, GUIDs, legacy Exchange DNs and principal identifiers coming back from Exchange
 * Online PowerShell into directory object references, and turns references back into identifiers
 * that Exchange Online cmdlets accept. The factory hands out one of two converters per operation:
 * a recipient converter and a security-principal converter, which share a base class. Each
 * converter queries Exchange Online through a PowerShell executor, keys the results by their Azure
 * object id, and then searches the on-premises and Azure AD managed domains to map those ids onto
 * real directory objects. Resolved entries are written back into the inherited ResolvingMap.
 * Anything the directory search cannot find gets a custom-id reference carrying a search result
 * built from the PowerShell properties. Every Exchange query goes through a paging executor that
 * shrinks its OR-filter when Exchange rejects it as too large.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters
{
	/// <summary>
	/// Stateless apart from the two shared dependencies, so a single factory can create converters
	/// for any number of operations.
	/// </summary>
	internal class ExchangeOnlineAdmObjectReferenceConverterFactory : AdmObjectReferenceConverterFactory
	{
		#region Instance part

		/// <summary>
		/// The parameterless constructor wires in the process-wide Exchange Online executor factory
		/// and tenant manager; the other constructor lets callers supply their own.
		/// </summary>
		public ExchangeOnlineAdmObjectReferenceConverterFactory()
			: this(ExchangeOnlinePowerShellCommandExecutorFactory.Singleton, M365TenantManager.Instance) { }

		public ExchangeOnlineAdmObjectReferenceConverterFactory(
			IPowerShellCommandExecutorFactory commandExecutorFactory, IM365TenantManager tenantManager)
		{
			this.commandExecutorFactory = commandExecutorFactory;
			this.tenantManager = tenantManager;
		}

		#region AdmObjectReferenceConverterFactory overrides

		/// <summary>
		/// Object references go through the recipient converter, which resolves names, GUIDs and
		/// legacy Exchange DNs through Get-Recipient style queries.
		/// </summary>
		public override IAdmObjectReferenceConverter CreateObjectReferenceProvider(TargetObjectExchangeOperation operation)
		{
			return new ExchangeOnlineRecipientIdConverter(commandExecutorFactory, tenantManager, operation);
		}

		/// <summary>
		/// Principal references go through the principal converter, which resolves SIDs, UPNs, SMTP
		/// addresses and names as users first, then as groups.
		/// </summary>
		public override IAdmObjectReferenceConverter CreatePrincipalReferenceProvider(TargetObjectExchangeOperation operation)
		{
			return new ExchangeOnlinePrincipalIdNameConverter(commandExecutorFactory, tenantManager, operation);
		}

		#endregion

		#endregion

		#region Common part

		private readonly IPowerShellCommandExecutorFactory commandExecutorFactory;
		private readonly IM365TenantManager tenantManager;

		/// <summary>
		/// Holds the operation and its dependencies for one conversion, plus the logic both
		/// converters share: outbound id conversion, the search-result helpers, and mapping Azure
		/// object ids to directory objects.
		/// </summary>
		private abstract class ExchangeOnlineAdmObjectReferenceConverterBase : AdmObjectReferenceConverter
		{
			#region Common methods

			protected ExchangeOnlineAdmObjectReferenceConverterBase(
				IPowerShellCommandExecutorFactory commandExecutorFactory, IM365TenantManager tenantManager,
				TargetObjectExchangeOperation operation)
			{
				this.commandExecutorFactory = commandExecutorFactory;
				this.tenantManager = tenantManager;
				this.operation = operation;
			}

			protected IPowerShellCommandExecutorFactory CommandExecutorFactory => commandExecutorFactory;

			protected ExchangeOrganization Organization => operation.ExchangeOrganization;

			/// <summary>
			/// Checks run in a fixed order, and the first that applies decides the result.
			/// Configuration references go to the base class, an UnknownObjectId is returned as is,
			/// and well-known SIDs get fixed identities. Anything else must bind to an Exchange
			/// recipient in this operation's Exchange Online organization, and its Exchange Online
			/// recipient id is returned. A null reference, or one that binds to nothing, yields
			/// null.
			/// </summary>
			protected string ConvertToApiSpecificObjectId(AdmObjectReference objectReference,
				bool ensureRecipientTypeIsNotNone)
			{
				if (objectReference == null)
					return null;

				// Configuration objects are not recipients, so they skip the tenant check and use
				// the general conversion of the base class.
				if (objectReference is AdmExchangeConfigurationObjectReference)
					return base.ConvertToApiSpecificObjectId(objectReference, ConversionType.General);

				if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
					return objectReference.UnknownObjectId;

				// Everyone maps to "Anonymous" and the organization SID maps to "Default". Any
				// other well-known principal is passed on as its SID string, without binding to a
				// directory object.
				if (!string.IsNullOrEmpty(objectReference.ObjectSid))
				{
					Sid sid = new Sid(objectReference.ObjectSid);
					if (sid.IsWellKnown(WellKnownSidType.WorldSid))
						return "Anonymous";

					if (sid.IsWellKnown(WellKnownSidType.ThisOrganizationSid))
						return "Default";

					if (WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
						return objectReference.ObjectSid;
				}

				// The operation must carry an Exchange Online organization; any other organization
				// type makes this cast throw InvalidCastException.
				ExchangeOnlineOrganization organization = (ExchangeOnlineOrganization)operation.ExchangeOrganization;
				IAdmObject adObject = AdmObjectBinder.BindToObject(objectReference);
				if (adObject == null)
					return null;
				IExchangeRecipient recipient = adObject as IExchangeRecipient;
				ExchangeOnlineOrganization objectOrganization =
					recipient?.GetOrganization(ExchangeLocation.ExchangeOnline) as ExchangeOnlineOrganization;
				// Objects that are not IExchangeRecipient end up here too, because the
				// null-conditional call leaves objectOrganization null. Organizations are compared
				// by ObjectGuid.
				if ((objectOrganization == null) || (objectOrganization.ObjectGuid != organization.ObjectGuid))
					throw CreateObjectNotInAzureADException(adObject, organization);

				// A recipient in the right organization that still has no Exchange Online id gets
				// the same not-in-tenant error.
				string recipientId = recipient.GetExchangeOnlineRecipientId();
				if (recipientId == null)
					throw CreateObjectNotInAzureADException(adObject, organization);

				// Only the recipient converter asks for this check. It uses the fast recipient
				// info lookup and rejects objects whose info is missing or whose type is None.
				if (ensureRecipientTypeIsNotNone)
				{
					var recipientInfo = recipient.GetRecipientInfo(GetExchangeRecipientInfoOptions.FastResult);
					if (recipientInfo == null || recipientInfo.RecipientType == ExchangeRecipientType.None)
						throw new NotExchangeRecipientException(
							string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorObjIsNotO365RecipientTemplate,
								ObjectNameHelper.GetObjectNameForErrorMessage(adObject)));
				}

				return recipientId;
			}

			/// <summary>
			/// Adds userPrincipalName and mail only when the user has a value and the search result
			/// lacks that property. A result that already has mail from PrimarySmtpAddress
			/// therefore keeps it, and WindowsEmailAddress is ignored.
			/// </summary>
			protected static void PopulateUserSpecificProperties(AdmSearchResult searchResult, UserPropertySet user)
			{
				if (!string.IsNullOrEmpty(user.UserPrincipalName))
				{
					if (!searchResult.Properties.Contains("userPrincipalName"))
					{
						searchResult.Properties.Add(new AdmSearchResultProperty("userPrincipalName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { user.UserPrincipalName }));
					}
				}

				if (!string.IsNullOrEmpty(user.WindowsEmailAddress))
				{
					if (!searchResult.Properties.Contains("mail"))
					{
						searchResult.Properties.Add(new AdmSearchResultProperty("mail",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { user.WindowsEmailAddress }));
					}
				}
			}

			/// <summary>
			/// Maps six recipient types to fixed msExchRecipientTypeDetails values, stored as a
			/// large integer; MailContact, for example, becomes 64. Any other type leaves the
			/// result without the property.
			/// </summary>
			protected static void AddRecipientTypeDetailsAttribute(AdmSearchResult searchResult, RecipientType recipientType)
			{
				long recipientTypeDetails = 0;

				switch (recipientType)
				{
					case RecipientType.UserMailbox:
						recipientTypeDetails = 1;
						break;
					case RecipientType.MailUser:
						recipientTypeDetails = 128;
						break;
					case RecipientType.MailContact:
						recipientTypeDetails = 64;
						break;
					case RecipientType.MailUniversalDistributionGroup:
						recipientTypeDetails = 256;
						break;
					case RecipientType.MailUniversalSecurityGroup:
						recipientTypeDetails = 1024;
						break;
					case RecipientType.MailNonUniversalGroup:
						recipientTypeDetails = 512;
						break;
				}

				if (recipientTypeDetails != 0)
				{
					searchResult.Properties.Add(new AdmSearchResultProperty("msExchRecipientTypeDetails",
						ADSTYPEENUM.ADSTYPE_LARGE_INTEGER, new object[] { recipientTypeDetails }));
				}
			}

			/// <summary>
			/// Returns Azure id → directory search result, with case-insensitive keys. The
			/// directory side matching the target object's type is searched first, and the other
			/// side only if some ids remain. Example: an on-premises target with 3 ids where 2 are
			/// found on premises; the Azure AD search then queries just the remaining id, because
			/// both resolvers skip ids already in the dictionary.
			/// </summary>
			protected Dictionary<string, AdmSearchResult> ResolveAzureObjectIds(ICollection<string> azureIds,
				string[] propertiesToLoad)
			{
				Dictionary<string, AdmSearchResult> resultDictionary = new Dictionary<string, AdmSearchResult>(
					azureIds.Count, StringComparer.OrdinalIgnoreCase);

				// The tenant lookup runs at most once, and only if a resolver reaches it. For an
				// Azure AD target neither resolver evaluates it.
				Lazy<M365Tenant> associatedTenant = new Lazy<M365Tenant>(() =>
					tenantManager.GetAssociatedTenant(operation.TargetObject));

				if (operation.TargetObject.DirectoryType == DirectoryType.OnPremise)
				{
					ResolveAzureObjectIdsOnPremise(azureIds, propertiesToLoad, associatedTenant, resultDictionary);
					if (azureIds.Count != resultDictionary.Count)
						ResolveAzureObjectIdsAzureAD(azureIds, propertiesToLoad, associatedTenant, resultDictionary);
				}
				else
				{
					ResolveAzureObjectIdsAzureAD(azureIds, propertiesToLoad, associatedTenant, resultDictionary);
					if (azureIds.Count != resultDictionary.Count)
						ResolveAzureObjectIdsOnPremise(azureIds, propertiesToLoad, associatedTenant, resultDictionary);
				}

				return resultDictionary;
			}

			/// <summary>
			/// Prefers ExternalDirectoryObjectId, then Identity, when either parses as a GUID, then
			/// ExchangeObjectId. It falls back to Guid.Empty when none is usable.
			/// </summary>
			protected static Guid ExtractObjectGuid(ADObjectPropertySet obj)
			{
				if (!string.IsNullOrEmpty(obj.ExternalDirectoryObjectId) &&
					Guid.TryParse(obj.ExternalDirectoryObjectId, CultureInfo.InvariantCulture, out Guid guid))
					return guid;

				if (!string.IsNullOrEmpty(obj.Identity) && Guid.TryParse(obj.Identity, CultureInfo.InvariantCulture, out guid))
					return guid;

				if (obj.ExchangeObjectId.HasValue)
					return obj.ExchangeObjectId.Value;

				return Guid.Empty;
			}

			/// <summary>
			/// Matches the binary adm-O365ObjectId attribute against every still-unresolved id,
			/// combined with OR. The search runs over the target's own on-premises domain and over
			/// other on-premises domains that the tenant's associated-objects scope admits.
			/// </summary>
			private void ResolveAzureObjectIdsOnPremise(ICollection<string> azureIds, string[] propertiesToLoad,
				Lazy<M365Tenant> associatedTenant, Dictionary<string, AdmSearchResult> result)
			{
				SimpleCriteriaItem criteriaItem = new SimpleCriteriaItem
				{
					Property = "adm-O365ObjectId",
					Operator = "eq",
					ValueLogicalOperator = LogicalOperator.Or
				};
				foreach (string azureId in azureIds)
				{
					if (!result.ContainsKey(azureId))
					{
						// The attribute is binary, so each string id is turned into a Guid and
						// compared as its byte array.
						Guid objectGuid = AzureADUtils.ToObjectGuid(azureId);
						criteriaItem.AddValue(objectGuid.ToByteArray());
					}
				}

				// Every id is already resolved, so no search is issued.
				if (criteriaItem.Values.Count == 0)
					return;

				Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria();
				criteria.AddType("*", criteriaItem);

				List<ManagedDomain> domainsToSearch = new List<ManagedDomain>();
				ManagedDomain currentManagedDomain = ManagedDomainServices.GetManagedDomainFor(operation.TargetObject);
				M365Tenant tenant;
				// For an Azure AD target the tenant comes from the cache by the managed domain's
				// Guid, and the target's own domain is not searched. For an on-premises target its
				// own domain goes first in the list and the associated tenant is used.
				if (operation.TargetObject.DirectoryType == DirectoryType.AzureAD)
				{
					tenant = tenantManager.Cache.GetTenant(((AzureADManagedDomain)currentManagedDomain).Guid);
				}
				else
				{
					domainsToSearch.Add(currentManagedDomain);
					tenant = associatedTenant.Value;
				}

				// Without a tenant no scope can be checked, so only the target's own domain (if on
				// premises) is searched.
				if (tenant != null)
				{
					foreach (ManagedDomain managedDomain in ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise))
					{
						// The current domain is excluded by name, since it is either already in
						// the list or not on premises.
						if (!StringComparer.OrdinalIgnoreCase.Equals(
								managedDomain.Name, currentManagedDomain.Name) &&
							tenant.AssociatedObjectsScope.CanHaveObjectsInDomain(managedDomain.Name))
						{
							domainsToSearch.Add(managedDomain);
						}
					}
				}

				foreach (ManagedDomain managedDomain in domainsToSearch)
				{
					// Guards the search against any non-on-premises domain in the list.
					if (managedDomain.DirectoryType != DirectoryType.OnPremise)
						continue;

					DirectorySearcherBuilder builder =
						DirectorySearcherBuilder.Default(
							new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
						.Criteria(criteria)
						.AddPropertiesToLoad(propertiesToLoad)
						.AddPropertiesToLoad("adm-O365ObjectId");

					foreach (AdmSearchResult searchResult in builder.Build())
					{
						// The binary value is turned back into a "D" string for the key. The
						// case-insensitive dictionary still matches ids that callers supplied in
						// upper case.
						byte[] binaryGuid = searchResult.GetValue<byte[]>("adm-O365ObjectId");
						if (binaryGuid != null)
						{
							Guid guid = new Guid(binaryGuid);
							string azureId = guid.ToString("D", CultureInfo.InvariantCulture);
							// If the same id turns up in several domains, the first domain
							// searched wins.
							if (!result.ContainsKey(azureId))
								result.Add(azureId, searchResult);
						}
					}

					// Stops visiting further domains once every requested id has a result.
					if (result.Count == azureIds.Count)
						return;
				}
			}

			/// <summary>
			/// Matches the string adm-AzureId attribute within a single Azure AD managed domain.
			/// For an Azure AD target this is the target's own domain. Otherwise it is the Azure AD
			/// managed domain whose Guid equals the associated tenant's Id. Nothing is resolved
			/// when there is no tenant or no such domain.
			/// </summary>
			private void ResolveAzureObjectIdsAzureAD(ICollection<string> azureIds, string[] propertiesToLoad,
				Lazy<M365Tenant> associatedTenant, Dictionary<string, AdmSearchResult> result)
			{
				SimpleCriteriaItem criteriaItem = new SimpleCriteriaItem
				{
					Property = "adm-AzureId",
					Operator = "eq",
					ValueLogicalOperator = LogicalOperator.Or
				};
				foreach (string azureId in azureIds)
				{
					if (!result.ContainsKey(azureId))
						criteriaItem.AddValue(azureId);
				}

				if (criteriaItem.Values.Count == 0)
					return;

				Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria();
				criteria.AddType("*", criteriaItem);

				ManagedDomain managedDomain = null;
				if (operation.TargetObject.DirectoryType == DirectoryType.AzureAD)
				{
					managedDomain = ManagedDomainServices.GetManagedDomainFor(operation.TargetObject);
				}
				else
				{
					M365Tenant tenant = associatedTenant.Value;
					if (tenant == null)
						return;
					// The loop does not break, so if several domains carried the tenant's Guid the
					// last one would be used.
					foreach (ManagedDomain domain in ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD))
					{
						if (((AzureADManagedDomain)domain).Guid == tenant.Id)
							managedDomain = domain;
					}

					if (managedDomain == null)
						return;
				}

				DirectorySearcherBuilder builder =
					DirectorySearcherBuilder.Default(new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
					.Criteria(criteria)
					.AddPropertiesToLoad(propertiesToLoad)
					.AddPropertiesToLoad("adm-AzureId");

				// Results without an adm-AzureId value, or with an id already present, are
				// ignored.
				foreach (AdmSearchResult searchResult in builder.Build())
				{
					string azureId = searchResult.GetValue<string>("adm-AzureId");
					if (!string.IsNullOrEmpty(azureId) && !result.ContainsKey(azureId))
						result.Add(azureId, searchResult);
				}
			}

			private readonly IPowerShellCommandExecutorFactory commandExecutorFactory;
			private readonly TargetObjectExchangeOperation operation;
			private readonly IM365TenantManager tenantManager;

			/// <summary>
			/// Chooses the user, group or generic not-in-tenant message by object class. The
			/// message is filled with the object's display name and the organization's display
			/// name, and wrapped in a DirectoryComException with a Win32-derived HRESULT.
			/// </summary>
			private static DirectoryComException CreateObjectNotInAzureADException(IAdmObject admObject,
				ExchangeOnlineOrganization operationOrganization)
			{
				string objectClass = AdsiHelper.GetObjectClassName(admObject);
				string message;
				if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "user") ||
					StringComparer.OrdinalIgnoreCase.Equals(objectClass, "inetOrgPerson"))
				{
					message = AdsiStrings.UserIsNotInAzureADTenantTemplate;
				}
				else if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "group"))
				{
					message = AdsiStrings.GroupIsNotInAzureADTenantTemplate;
				}
				else
				{
					message = AdsiStrings.ObjectIsNotInAzureADTenantTemplate;
				}

				return new DirectoryComException(string.Format(CultureInfo.CurrentCulture, message,
					ObjectNameHelper.GetObjectNameForErrorMessage(admObject), operationOrganization.DisplayName),
					ComHresult.FromWin32(8245));
			}

			#endregion
		}

		#endregion

		#region ExchangeOnlineRecipientIdConverter

		/// <summary>
		/// Resolves recipient identifiers (names, GUIDs, legacy Exchange DNs) and produces
		/// recipient ids and forwarding addresses for Exchange Online cmdlets.
		/// </summary>
		private class ExchangeOnlineRecipientIdConverter : ExchangeOnlineAdmObjectReferenceConverterBase
		{
			#region AdmObjectReferenceConverter overrides

			/// <summary>
			/// Runs two passes. Names and GUIDs are tried first. Only entries still unresolved
			/// afterwards that look like legacy Exchange DNs go to the slower per-type legacy DN
			/// lookups.
			/// </summary>
			public override void ConvertAllToObjectReferences()
			{
				List<string> unresolvedNames = GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
					return;

				ConvertNamesAndGuidsToObjectReferences(unresolvedNames);
				// The set is created only when some entry needs it. It compares
				// case-insensitively, so DNs that differ only in case are queried once.
				HashSet<string> legacyDNs = null;
				foreach (KeyValuePair<string, AdmObjectReference> pair in ResolvingMap)
				{
					if (pair.Value == null && IsLegacyExchangeDNLike(pair.Key))
					{
						if (legacyDNs == null)
							legacyDNs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

						legacyDNs.Add(pair.Key);
					}
				}

				if (legacyDNs == null)
					return;

				ConvertLegacyExchangeDNsToObjectReferences(legacyDNs);
			}

			/// <summary>
			/// The conversion type is ignored; recipient ids always require that the object is an
			/// actual Exchange recipient.
			/// </summary>
			public override string ConvertToApiSpecificObjectId(AdmObjectReference objectReference,
				ConversionType type)
			{
				return base.ConvertToApiSpecificObjectId(objectReference, true);
			}

			/// <summary>
			/// Resolves a forwarding target to a recipient id, or to an external SMTP address with
			/// isExternalAddress set. Directory objects that cannot be converted fall back to their
			/// e-mail address when a search result is available.
			/// </summary>
			public override string ConvertObjectReferenceToForwardingAddressApiSpecificId(AdmObjectReference objectReference,
				out bool isExternalAddress)
			{
				isExternalAddress = false;
				if (objectReference == null)
					return null;

				if (!string.IsNullOrEmpty(objectReference.UnknownObjectId))
				{
					// Any unknown id that is not an ExternalSmtpAddress custom id goes through the
					// normal conversion, which returns the unknown id itself.
					if (!AdmObjectReferenceCustomId.TryParse(objectReference.UnknownObjectId, out AdmObjectReferenceCustomId customId) ||
						customId.IdType != "ExternalSmtpAddress")
					{
						return ConvertToApiSpecificObjectId(objectReference, ConversionType.ForMailDelegation);
					}

					// The address is looked up among directory objects. A match in Azure AD counts
					// only if its managed domain name equals the organization's Azure domain name;
					// a match in another tenant falls through to the external case.
					EmailAddressFindResult findResult = FindObjectsByEmail(customId.Id);
					if (findResult != null)
					{
						ExchangeOnlineOrganization operationOrganization = (ExchangeOnlineOrganization)Organization;
						if (findResult.AzureADObj != null)
						{
							if (StringComparer.OrdinalIgnoreCase.Equals(
									operationOrganization.AzureDomainName,
									ManagedDomainServices.GetManagedDomainFor(findResult.AzureADObj).Name))
							{
								return ConvertToApiSpecificObjectId(findResult.AzureADObj, ConversionType.ForMailDelegation);
							}
						}
						else if (findResult.OnPremiseObj != null)
						{
							// An on-premises match that cannot be converted also falls through to
							// the external address.
							try
							{
								return ConvertToApiSpecificObjectId(findResult.OnPremiseObj, ConversionType.ForMailDelegation);
							}
							catch (COMException) /* doesn't exist in Azure AD */
							{
							}
						}
					}

					// No usable directory object was found, so the SMTP address from the custom id
					// is returned as external.
					isExternalAddress = true;
					return customId.Id;
				}

				try
				{
					return ConvertToApiSpecificObjectId(objectReference, ConversionType.ForMailDelegation);
				}
				catch (COMException) /* doesn't exist in Azure AD */
				{
					// Before rethrowing, the original search result is bound and its e-mail
					// address is used as an external forwarding address if there is one.
					if (objectReference.SearchResult != null)
					{
						string email = GetObjectEmailAddress(AdmObjectBinder.BindToObject(objectReference.SearchResult));
						if (!string.IsNullOrEmpty(email))
						{
							isExternalAddress = true;
							return email;
						}
					}

					throw;
				}
			}

			#endregion

			#region Various methods

			public ExchangeOnlineRecipientIdConverter(IPowerShellCommandExecutorFactory commandExecutorFactory,
				IM365TenantManager tenantManager, TargetObjectExchangeOperation operation)
				: base(commandExecutorFactory, tenantManager, operation) { }

			/// <summary>
			/// Rebuilds a GUID reference so the found object goes through the full conversion,
			/// including the organization check. The conversion type does not change the result in
			/// this class.
			/// </summary>
			private string ConvertToApiSpecificObjectId(IAdmObject obj, ConversionType conversionType)
			{
				AdmObjectReference objectReference = AdmObjectReference.CreateFromGuid(obj.ObjectInfo.ObjectGuid);
				return ConvertToApiSpecificObjectId(objectReference, conversionType);
			}

			/// <summary>
			/// Queries recipients with a Name/Guid filter, keys them by Azure id, and maps them to
			/// directory objects. Recipients missing from the directory get search results built
			/// from their PowerShell properties, so every recipient that Exchange returned ends up
			/// resolved.
			/// </summary>
			private void ConvertNamesAndGuidsToObjectReferences(List<string> unresolvedNames)
			{
				Dictionary<string, ReducedRecipientPropertySet> m365Guid2RecipientMap;
				// The executor is disposed at the end of this block, before any directory search
				// runs.
				using (IPowerShellCommandExecutor executor = CommandExecutorFactory.CreateExecutor(
					(ExchangeOnlineOrganization)Organization, false, null))
				{
					NameOrGuidFilterBuilder filterBuilder = new NameOrGuidFilterBuilder();
					GetExchangeObjectCommandExecutor<GetRecipientCommand, ReducedRecipientPropertySet>
						commandExecutor = new GetExchangeObjectCommandExecutor<GetRecipientCommand, ReducedRecipientPropertySet>(
							unresolvedNames, filterBuilder, executor);
					List<ReducedRecipientPropertySet> recipients = commandExecutor.Execute();

					// Recipients without an ExternalDirectoryObjectId are dropped, and the first
					// recipient per id is kept. Names matched only by such recipients stay
					// unresolved and can still reach the legacy DN pass.
					m365Guid2RecipientMap = new Dictionary<string, ReducedRecipientPropertySet>(recipients.Count);
					foreach (ReducedRecipientPropertySet recipientPropertySet in recipients)
					{
						if (!string.IsNullOrEmpty(recipientPropertySet.ExternalDirectoryObjectId) &&
							!m365Guid2RecipientMap.ContainsKey(recipientPropertySet.ExternalDirectoryObjectId))
						{
							m365Guid2RecipientMap.Add(recipientPropertySet.ExternalDirectoryObjectId, recipientPropertySet);
						}
					}
				}

				if (m365Guid2RecipientMap.Count == 0)
					return;

				// ResolveAzureObjectIds has finished reading the key collection before it returns,
				// so removing map entries inside this loop does not disturb the enumeration.
				foreach (KeyValuePair<string, AdmSearchResult> pair in
					ResolveAzureObjectIds(m365Guid2RecipientMap.Keys, new[] { "objectGuid" }))
				{
					Guid? objectGuid = pair.Value.GetObjectGuid();
					if (objectGuid != null && m365Guid2RecipientMap.TryGetValue(pair.Key, out ReducedRecipientPropertySet recipient))
					{
						SetResolvedObjectReference(
							recipient, AdmObjectReference.CreateFromGuid(objectGuid.Value));
						m365Guid2RecipientMap.Remove(recipient.ExternalDirectoryObjectId);
					}
				}

				if (m365Guid2RecipientMap.Count == 0)
					return;

				// User-type recipients get a richer search result with UPN and mail. That helper
				// removes the entries it handles, so the loop below only covers the rest.
				CreateObjectReferencesForNotReplicatedUsers(m365Guid2RecipientMap);

				foreach (KeyValuePair<string, ReducedRecipientPropertySet> pair in m365Guid2RecipientMap)
				{
					AdmSearchResult searchResult = CreateSearchResult(pair.Value);
					SetResolvedObjectReference(pair.Value, searchResult);
				}
			}

			/// <summary>
			/// Same flow as the name pass, but recipients are fetched by legacy DN across several
			/// recipient cmdlets, and the legacy DN itself becomes one of the keys that gets
			/// resolved.
			/// </summary>
			private void ConvertLegacyExchangeDNsToObjectReferences(HashSet<string> legacyExchangeDNs)
			{
				Dictionary<string, MailRecipientPropertySet> m365Guid2RecipientMap = FetchRecipientsByLegacyExchangeDN(legacyExchangeDNs);
				if (m365Guid2RecipientMap.Count == 0)
					return;

				foreach (KeyValuePair<string, AdmSearchResult> pair in
					ResolveAzureObjectIds(m365Guid2RecipientMap.Keys, new[] { "objectGuid" }))
				{
					Guid? objectGuid = pair.Value.GetObjectGuid();
					if (objectGuid != null && m365Guid2RecipientMap.TryGetValue(pair.Key, out MailRecipientPropertySet recipient))
					{
						SetResolvedObjectReference(recipient, AdmObjectReference.CreateFromGuid(objectGuid.Value));
						m365Guid2RecipientMap.Remove(pair.Key);
					}
				}

				// This builds the custom-id reference inline instead of calling the search-result
				// overload. That overload binds to the ADObjectPropertySet version and would skip
				// the LegacyExchangeDN key.
				foreach (KeyValuePair<string, MailRecipientPropertySet> pair in m365Guid2RecipientMap)
				{
					AdmSearchResult searchResult = CreateSearchResult(pair.Value);
					AdmObjectReference objectReference = AdmObjectReference.CreateFromCustomId(pair.Value.Name);
					objectReference.SearchResult = searchResult;
					SetResolvedObjectReference(pair.Value, objectReference);
				}
			}

			/// <summary>
			/// Tries mailboxes, mail users, mail contacts and distribution groups in that order.
			/// After each cmdlet the matched DNs are removed from the caller's set, so later
			/// cmdlets query only what is still missing. Once the set is empty the remaining
			/// cmdlets are skipped.
			/// </summary>
			private Dictionary<string, MailRecipientPropertySet> FetchRecipientsByLegacyExchangeDN(
				HashSet<string> legacyExchangeDNs)
			{
				Dictionary<string, MailRecipientPropertySet> m365Guid2RecipientMap =
					new Dictionary<string, MailRecipientPropertySet>(legacyExchangeDNs.Count);
				using (IPowerShellCommandExecutor executor = CommandExecutorFactory.CreateExecutor(
					(ExchangeOnlineOrganization)Organization, false, null))
				{
					LegacyExchangeDNFilterBuilder filterBuilder = new LegacyExchangeDNFilterBuilder();

					GetExchangeObjectCommandExecutor<GetMailboxParametersCommand, MailboxPropertySet>
						mailboxCommand = new GetExchangeObjectCommandExecutor<GetMailboxParametersCommand, MailboxPropertySet>(
							legacyExchangeDNs.ToArray(), filterBuilder, executor);
					ProcessFetchedRecipients(mailboxCommand.Execute(), m365Guid2RecipientMap, legacyExchangeDNs);

					if (legacyExchangeDNs.Count == 0)
						return m365Guid2RecipientMap;

					GetExchangeObjectCommandExecutor<GetMailUserCommand, MailEnabledUserPropertySet>
						mailUserCommand = new GetExchangeObjectCommandExecutor<GetMailUserCommand,
							MailEnabledUserPropertySet>(legacyExchangeDNs.ToArray(), filterBuilder, executor);
					ProcessFetchedRecipients(mailUserCommand.Execute(), m365Guid2RecipientMap, legacyExchangeDNs);

					if (legacyExchangeDNs.Count == 0)
						return m365Guid2RecipientMap;

					GetExchangeObjectCommandExecutor<GetMailContactCommand, MailEnabledPersonPropertySet>
						mailContactCommand = new GetExchangeObjectCommandExecutor<GetMailContactCommand,
							MailEnabledPersonPropertySet>(legacyExchangeDNs.ToArray(), filterBuilder, executor);
					ProcessFetchedRecipients(mailContactCommand.Execute(), m365Guid2RecipientMap, legacyExchangeDNs);

					if (legacyExchangeDNs.Count == 0)
						return m365Guid2RecipientMap;

					GetExchangeObjectCommandExecutor<GetDistributionGroupCommand, MailEnabledGroupPropertySet>
						distributionGroupCommand = new GetExchangeObjectCommandExecutor<
							GetDistributionGroupCommand, MailEnabledGroupPropertySet>(
							legacyExchangeDNs.ToArray(), filterBuilder, executor);
					ProcessFetchedRecipients(distributionGroupCommand.Execute(), m365Guid2RecipientMap, legacyExchangeDNs);
				}

				return m365Guid2RecipientMap;
			}

			/// <summary>
			/// The foreach casts each returned object to MailRecipientPropertySet. Removing the DN
			/// shrinks the shared set, and the first recipient per Azure id is the one kept.
			/// </summary>
			private static void ProcessFetchedRecipients(IEnumerable recipients,
				Dictionary<string, MailRecipientPropertySet> m365Guid2RecipientMap,
				HashSet<string> legacyExchangeDNs)
			{
				foreach (MailRecipientPropertySet recipient in recipients)
				{
					if (!string.IsNullOrEmpty(recipient.LegacyExchangeDN))
						legacyExchangeDNs.Remove(recipient.LegacyExchangeDN);

					if (!string.IsNullOrEmpty(recipient.ExternalDirectoryObjectId) &&
						!m365Guid2RecipientMap.ContainsKey(recipient.ExternalDirectoryObjectId))
						m365Guid2RecipientMap.Add(recipient.ExternalDirectoryObjectId, recipient);
				}
			}

			/// <summary>
			/// Looks up user-type recipients with Get-User by their Azure ids, and resolves each
			/// user found to a search result that also carries UPN and mail. Recipients of other
			/// types, and users not returned, are left in the map.
			/// </summary>
			private void CreateObjectReferencesForNotReplicatedUsers(
				Dictionary<string, ReducedRecipientPropertySet> m365Guid2RecipientMap)
			{
				List<string> userNames = new List<string>();
				foreach (KeyValuePair<string, ReducedRecipientPropertySet> pair in m365Guid2RecipientMap)
				{
					if (pair.Value.RecipientType == RecipientType.MailUser ||
						pair.Value.RecipientType == RecipientType.UserMailbox ||
						pair.Value.RecipientType == RecipientType.User)
					{
						userNames.Add(pair.Key);
					}
				}

				if (userNames.Count > 0)
				{
					using (IPowerShellCommandExecutor executor = CommandExecutorFactory.CreateExecutor(
						(ExchangeOnlineOrganization)Organization, false, null))
					{
						GuidFilterBuilder filterBuilder = new GuidFilterBuilder();

						GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet> userCommand =
							new GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet>(
								userNames, filterBuilder, executor);
						foreach (UserPropertySet user in userCommand.Execute())
						{
							// Users are matched back to recipients by ExternalDirectoryObjectId
							// and removed from the map as they are handled.
							if (m365Guid2RecipientMap.TryGetValue(
									user.ExternalDirectoryObjectId, out ReducedRecipientPropertySet recipient))
							{
								AdmSearchResult searchResult = CreateSearchResult(recipient);
								PopulateUserSpecificProperties(searchResult, user);
								SetResolvedObjectReference(recipient, searchResult);
								m365Guid2RecipientMap.Remove(user.ExternalDirectoryObjectId);
							}
						}
					}
				}
			}

			/// <summary>
			/// Builds a minimal search result from the PowerShell properties: an AdsPath with no
			/// server and the object's DN, an objectGuid chosen by ExtractObjectGuid, and cn from
			/// Name.
			/// </summary>
			private static AdmSearchResult CreateSearchResult(ADObjectPropertySet propertySet)
			{
				AdmSearchResult retval = new AdmSearchResult(new AdsPath(null, propertySet.DistinguishedName));
				retval.Properties.Add(new AdmSearchResultProperty("objectGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					new object[] { ExtractObjectGuid(propertySet).ToByteArray() }));
				retval.Properties.Add(new AdmSearchResultProperty("cn", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
					new object[] { propertySet.Name }));
				return retval;
			}

			private static AdmSearchResult CreateSearchResult(ReducedRecipientPropertySet recipient)
			{
				AdmSearchResult retval = CreateSearchResult((ADObjectPropertySet)recipient);
				string objectClass;
				// Recipient types are grouped into the directory object classes user,
				// adm-SystemMailbox, contact, group and computer. Any other type becomes "top".
				switch (recipient.RecipientType)
				{
					case RecipientType.User:
					case RecipientType.UserMailbox:
					case RecipientType.MailUser:
						objectClass = "user";
						break;
					case RecipientType.SystemAttendantMailbox:
					case RecipientType.SystemMailbox:
						objectClass = "adm-SystemMailbox";
						break;
					case RecipientType.Contact:
					case RecipientType.MailContact:
						objectClass = "contact";
						break;
					case RecipientType.Group:
					case RecipientType.MailUniversalDistributionGroup:
					case RecipientType.MailUniversalSecurityGroup:
					case RecipientType.MailNonUniversalGroup:
						objectClass = "group";
						break;
					case RecipientType.Computer:
						objectClass = "computer";
						break;
					default:
						objectClass = "top";
						break;
				}

				retval.Properties.Add(new AdmSearchResultProperty("objectClass",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { objectClass }));
				AddRecipientTypeDetailsAttribute(retval, recipient.RecipientType);

				if (!string.IsNullOrEmpty(recipient.DisplayName))
				{
					retval.Properties.Add(new AdmSearchResultProperty("displayName",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { recipient.DisplayName }));
				}

				if (!string.IsNullOrEmpty(recipient.PrimarySmtpAddress))
				{
					retval.Properties.Add(new AdmSearchResultProperty("mail",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { recipient.PrimarySmtpAddress }));
				}

				return retval;
			}

			/// <summary>
			/// The object class comes from the runtime type of the property set: mailboxes and mail
			/// users become "user", and for them a non-empty UPN is added. No
			/// msExchRecipientTypeDetails value is set on this path.
			/// </summary>
			private static AdmSearchResult CreateSearchResult(MailRecipientPropertySet recipient)
			{
				AdmSearchResult retval = CreateSearchResult((ADObjectPropertySet)recipient);
				if (!string.IsNullOrEmpty(recipient.DisplayName))
				{
					retval.Properties.Add(new AdmSearchResultProperty("displayName",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { recipient.DisplayName }));
				}

				if (!string.IsNullOrEmpty(recipient.PrimarySmtpAddress))
				{
					retval.Properties.Add(new AdmSearchResultProperty("mail",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { recipient.PrimarySmtpAddress }));
				}

				if (recipient is MailboxPropertySet mailbox)
				{
					retval.Properties.Add(new AdmSearchResultProperty("objectClass",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { "user" }));

					if (!string.IsNullOrEmpty(mailbox.UserPrincipalName))
					{
						retval.Properties.Add(new AdmSearchResultProperty("userPrincipalName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { mailbox.UserPrincipalName }));
					}
				}
				else if (recipient is MailEnabledUserPropertySet user)
				{
					retval.Properties.Add(new AdmSearchResultProperty("objectClass",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { "user" }));

					if (!string.IsNullOrEmpty(user.UserPrincipalName))
					{
						retval.Properties.Add(new AdmSearchResultProperty("userPrincipalName",
							ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { user.UserPrincipalName }));
					}
				}
				else if (recipient is MailEnabledPersonPropertySet)
				{
					retval.Properties.Add(new AdmSearchResultProperty("objectClass",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { "contact" }));
				}
				else if (recipient is MailEnabledGroupPropertySet)
				{
					retval.Properties.Add(new AdmSearchResultProperty("objectClass",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { "group" }));
				}

				return retval;
			}

			/// <summary>
			/// Wraps a search result in a custom-id reference named after the recipient, for
			/// recipients that have no directory object.
			/// </summary>
			private void SetResolvedObjectReference(ADObjectPropertySet recipient, AdmSearchResult searchResult)
			{
				AdmObjectReference objectReference = AdmObjectReference.CreateFromCustomId(recipient.Name);
				objectReference.SearchResult = searchResult;
				SetResolvedObjectReference(recipient, objectReference);
			}

			/// <summary>
			/// Writes the reference under every key the recipient may have been requested by: its
			/// Name, its Guid in "D" and "B" form, its ExchangeObjectId and its
			/// ExternalDirectoryObjectId. Only existing keys are updated, so no new entries are
			/// added to ResolvingMap.
			/// </summary>
			private void SetResolvedObjectReference(ADObjectPropertySet recipient, AdmObjectReference objectReference)
			{
				if (ResolvingMap.ContainsKey(recipient.Name))
					ResolvingMap[recipient.Name] = objectReference;

				// "D" is the hyphenated 36-character form and "B" the same text in braces, so both
				// spellings of a requested GUID are covered.
				string text = recipient.Guid.ToString("D", CultureInfo.InvariantCulture);
				if (ResolvingMap.ContainsKey(text))
					ResolvingMap[text] = objectReference;

				text = recipient.Guid.ToString("B", CultureInfo.InvariantCulture);
				if (ResolvingMap.ContainsKey(text))
					ResolvingMap[text] = objectReference;

				if (recipient.ExchangeObjectId.HasValue)
				{
					// When ExchangeObjectId equals Guid, its keys were already set above.
					if (!recipient.ExchangeObjectId.Value.Equals(recipient.Guid))
					{
						text = recipient.ExchangeObjectId.Value.ToString("D", CultureInfo.InvariantCulture);
						if (ResolvingMap.ContainsKey(text))
							ResolvingMap[text] = objectReference;

						text = recipient.ExchangeObjectId.Value.ToString("B", CultureInfo.InvariantCulture);
						if (ResolvingMap.ContainsKey(text))
							ResolvingMap[text] = objectReference;
					}
				}

				if (!string.IsNullOrEmpty(recipient.ExternalDirectoryObjectId) &&
					ResolvingMap.ContainsKey(recipient.ExternalDirectoryObjectId))
					ResolvingMap[recipient.ExternalDirectoryObjectId] = objectReference;
			}

			private void SetResolvedObjectReference(MailRecipientPropertySet recipient, AdmObjectReference objectReference)
			{
				SetResolvedObjectReference((ADObjectPropertySet)recipient, objectReference);

				// Legacy DN keys are filled only here, so callers that need them must pass a
				// MailRecipientPropertySet.
				if (!string.IsNullOrEmpty(recipient.LegacyExchangeDN) && ResolvingMap.ContainsKey(recipient.LegacyExchangeDN))
					ResolvingMap[recipient.LegacyExchangeDN] = objectReference;
			}

			#endregion
		}

		#endregion

		#region ExchangeOnlinePrincipalConverter

		/// <summary>
		/// Resolves security principal identifiers (SIDs, UPNs, SMTP addresses and names) used in
		/// permission cmdlets. Each stage is tried only for the entries the earlier stages left
		/// unresolved.
		/// </summary>
		private class ExchangeOnlinePrincipalIdNameConverter : ExchangeOnlineAdmObjectReferenceConverterBase
		{
			#region AdmObjectReferenceConverter overrides

			/// <summary>
			/// The stages run in order: well-known SIDs, users, groups, then groups by identity.
			/// The unresolved list is refetched after each stage because each stage writes into
			/// ResolvingMap. Names left over at the end get bare custom-id references with no
			/// search result.
			/// </summary>
			public override void ConvertAllToObjectReferences()
			{
				List<string> unresolvedNames = GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
					return;

				ResolveAsWellKnownSids(unresolvedNames);

				unresolvedNames = GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
					return;

				ResolveAsUsers(unresolvedNames);

				unresolvedNames = GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
					return;

				ResolveAsGroups(unresolvedNames);

				unresolvedNames = GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
					return;

				ResolveAsGroupsByIdentity(unresolvedNames);

				unresolvedNames = GetUnresolvedNames();
				if (unresolvedNames.Count == 0)
					return;

				foreach (string name in unresolvedNames)
				{
					AdmObjectReference objectReference = AdmObjectReference.CreateFromCustomId(name);
					ResolvingMap[name] = objectReference;
				}
			}

			/// <summary>
			/// Principals need not be Exchange recipients, so the recipient-type check is turned
			/// off.
			/// </summary>
			public override string ConvertToApiSpecificObjectId(AdmObjectReference objectReference,
				ConversionType type)
			{
				return ConvertToApiSpecificObjectId(objectReference, false);
			}

			/// <summary>
			/// Principals cannot be forwarding targets.
			/// </summary>
			public override string ConvertObjectReferenceToForwardingAddressApiSpecificId(AdmObjectReference objectReference,
				out bool isExternalAddress)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region Various methods

			public ExchangeOnlinePrincipalIdNameConverter(IPowerShellCommandExecutorFactory commandExecutorFactory,
				IM365TenantManager tenantManager, TargetObjectExchangeOperation operation)
				: base(commandExecutorFactory, tenantManager, operation) { }

			/// <summary>
			/// Entries recognized as well-known or builtin accounts are resolved straight to SID
			/// references, without any remote query.
			/// </summary>
			private void ResolveAsWellKnownSids(List<string> unresolvedNames)
			{
				for (int i = unresolvedNames.Count - 1; i >= 0; i--)
				{
					string name = unresolvedNames[i];
					if (AccountNameResolver.IsWellKnownOrBuiltinAccount(name, out Sid sid))
						ResolvingMap[name] = AdmObjectReference.CreateFromSid(sid);
				}
			}

			/// <summary>
			/// Queries Get-User with principal-aware filters, so Kerberos-style names match
			/// UserPrincipalName. Users are then mapped to directory principals by Azure id, and
			/// those not found get custom-id references named by UPN.
			/// </summary>
			private void ResolveAsUsers(List<string> unresolvedNames)
			{
				Dictionary<string, UserPropertySet> azureIdUserPropertySetMap;
				using (IPowerShellCommandExecutor executor = CommandExecutorFactory.CreateExecutor(
					(ExchangeOnlineOrganization)Organization, false, null))
				{
					PrincipalNameFilterBuilder filterBuilder = new PrincipalNameFilterBuilder(true);
					GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet> commandExecutor =
						new GetExchangeObjectCommandExecutor<GetUserCommand, UserPropertySet>(
							unresolvedNames, filterBuilder, executor);
					List<UserPropertySet> users = commandExecutor.Execute();

					// Users without an Azure id are dropped. For a duplicate id the indexer keeps
					// the last user returned.
					azureIdUserPropertySetMap = new Dictionary<string, UserPropertySet>(users.Count);
					foreach (UserPropertySet userPropertySet in users)
					{
						if (!string.IsNullOrEmpty(userPropertySet.ExternalDirectoryObjectId))
							azureIdUserPropertySetMap[userPropertySet.ExternalDirectoryObjectId] = userPropertySet;
					}
				}

				if (azureIdUserPropertySetMap.Count == 0)
					return;

				// The directory object's SID is preferred for the reference, with its GUID used
				// when it has no SID.
				foreach (ResolvedPrincipal pair in ResolvePrincipals(azureIdUserPropertySetMap.Keys))
				{
					if (azureIdUserPropertySetMap.TryGetValue(pair.AzureObjectId, out UserPropertySet user))
					{
						AdmObjectReference objectReference = pair.ToObjectReference();
						SetObjectReferenceForUser(user, objectReference);
						azureIdUserPropertySetMap.Remove(pair.AzureObjectId);
					}
				}

				if (azureIdUserPropertySetMap.Count == 0)
					return;

				foreach (KeyValuePair<string, UserPropertySet> pair in azureIdUserPropertySetMap)
				{
					AdmObjectReference objectReference = AdmObjectReference.CreateFromCustomId(pair.Value.UserPrincipalName);
					objectReference.SearchResult = CreateSearchResultForUser(pair.Value);
					SetObjectReferenceForUser(pair.Value, objectReference);
				}
			}

			/// <summary>
			/// Updates the keys a user may have been asked by: UPN, SID, Name, and the SMTP
			/// principal-id form of WindowsEmailAddress. The SMTP form is built with
			/// SecurityPrincipalId so it matches names that the filter builder parsed as SMTP
			/// addresses.
			/// </summary>
			private void SetObjectReferenceForUser(UserPropertySet user, AdmObjectReference objectReference)
			{
				if (ResolvingMap.ContainsKey(user.UserPrincipalName))
					ResolvingMap[user.UserPrincipalName] = objectReference;

				if (ResolvingMap.ContainsKey(user.Sid))
					ResolvingMap[user.Sid] = objectReference;

				if (ResolvingMap.ContainsKey(user.Name))
					ResolvingMap[user.Name] = objectReference;

				if (!string.IsNullOrEmpty(user.WindowsEmailAddress))
				{
					string email = new SecurityPrincipalId(SecurityPrincipalIdType.SmtpAddress,
						user.WindowsEmailAddress).ToString();
					if (ResolvingMap.ContainsKey(email))
						ResolvingMap[email] = objectReference;
				}
			}

			/// <summary>
			/// Synthetic user entry with objectGuid, objectClass "user", recipient type details, cn
			/// and displayName, plus UPN and mail when present.
			/// </summary>
			private static AdmSearchResult CreateSearchResultForUser(UserPropertySet user)
			{
				AdmSearchResult retval = new AdmSearchResult(new AdsPath(null, user.DistinguishedName));
				retval.Properties.Add(new AdmSearchResultProperty("objectGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					new object[] { ExtractObjectGuid(user).ToByteArray() }));
				retval.Properties.Add(new AdmSearchResultProperty("objectClass",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { "user" }));
				AddRecipientTypeDetailsAttribute(retval, user.RecipientType);
				retval.Properties.Add(new AdmSearchResultProperty("cn",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { user.Name }));

				if (!string.IsNullOrEmpty(user.DisplayName))
				{
					retval.Properties.Add(new AdmSearchResultProperty("displayName",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { user.DisplayName }));
				}

				PopulateUserSpecificProperties(retval, user);
				return retval;
			}

			/// <summary>
			/// Looks groups up with Get-Group, then gets their Azure ids through
			/// Get-DistributionGroup by Guid, and through Get-UnifiedGroup when some are still
			/// missing. Found groups resolve to directory principals. Groups with an Azure id that
			/// is not in the directory get custom-id references.
			/// </summary>
			private void ResolveAsGroups(List<string> unresolvedNames)
			{
				// False sends UPN-style names to a Name filter instead of UserPrincipalName.
				PrincipalNameFilterBuilder filterBuilder = new PrincipalNameFilterBuilder(false);
				Dictionary<Guid, WindowsGroupPropertySet> groups;
				Dictionary<string, MailRecipientPropertySet> azureIdDistributionGroupMap;
				using (IPowerShellCommandExecutor executor = CommandExecutorFactory.CreateExecutor(
					(ExchangeOnlineOrganization)Organization, false, null))
				{
					GetExchangeObjectCommandExecutor<GetGroupCommand, WindowsGroupPropertySet> groupCommand =
						new GetExchangeObjectCommandExecutor<GetGroupCommand, WindowsGroupPropertySet>(
							unresolvedNames, filterBuilder, executor);
					List<WindowsGroupPropertySet> groupsList = groupCommand.Execute();

					groups = new Dictionary<Guid, WindowsGroupPropertySet>(groupsList.Count);
					List<string> groupGuids = new List<string>();
					foreach (WindowsGroupPropertySet group in groupsList)
					{
						// Groups without a Guid cannot be looked up again by Guid, so they are
						// skipped and left for later stages.
						if (group.Guid != Guid.Empty)
						{
							groups[group.Guid] = group;
							groupGuids.Add(group.Guid.ToString("D", CultureInfo.InvariantCulture));
						}
					}

					// Returning inside the using block still disposes the executor.
					if (groupGuids.Count == 0)
						return;

					azureIdDistributionGroupMap =
						new Dictionary<string, MailRecipientPropertySet>(groupGuids.Count, StringComparer.OrdinalIgnoreCase);
					GetExchangeObjectCommandExecutor<GetDistributionGroupCommand, MailEnabledGroupPropertySet>
						distributionGroupCommand = new GetExchangeObjectCommandExecutor<GetDistributionGroupCommand,
							MailEnabledGroupPropertySet>(groupGuids, new GuidFilterBuilder(), executor);
					foreach (MailEnabledGroupPropertySet group in distributionGroupCommand.Execute())
					{
						if (!string.IsNullOrEmpty(group.ExternalDirectoryObjectId) &&
							!azureIdDistributionGroupMap.ContainsKey(group.ExternalDirectoryObjectId))
						{
							azureIdDistributionGroupMap.Add(group.ExternalDirectoryObjectId, group);
						}
					}

					// The unified-group query runs only if distribution groups did not cover every
					// Guid.
					if (azureIdDistributionGroupMap.Count < groupGuids.Count)
					{
						GetExchangeObjectCommandExecutor<GetUnifiedGroupCommand, UnifiedGroupPropertySet>
							unifiedGroupCommand = new GetExchangeObjectCommandExecutor<GetUnifiedGroupCommand,
								UnifiedGroupPropertySet>(groupGuids, new GuidFilterBuilder(), executor);
						foreach (UnifiedGroupPropertySet group in unifiedGroupCommand.Execute())
						{
							if (!string.IsNullOrEmpty(group.ExternalDirectoryObjectId) &&
								!azureIdDistributionGroupMap.ContainsKey(group.ExternalDirectoryObjectId))
							{
								azureIdDistributionGroupMap.Add(group.ExternalDirectoryObjectId, group);
							}
						}
					}
				}

				// When no group has an Azure id, nothing is written, and all names remain for the
				// by-identity stage.
				if (azureIdDistributionGroupMap.Count == 0)
					return;

				foreach (ResolvedPrincipal pair in ResolvePrincipals(azureIdDistributionGroupMap.Keys))
				{
					// Azure ids lead back to the Get-Group object through the shared Guid. Matched
					// groups are removed, so only the unmatched ones reach the loop below.
					if (azureIdDistributionGroupMap.TryGetValue(
							pair.AzureObjectId, out MailRecipientPropertySet group) &&
						groups.TryGetValue(group.Guid, out WindowsGroupPropertySet windowsGroup))
					{
						AdmObjectReference objectReference = pair.ToObjectReference();
						SetObjectReferenceForGroup(windowsGroup, objectReference);
						groups.Remove(group.Guid);
					}
				}

				if (groups.Count == 0)
					return;

				foreach (KeyValuePair<Guid, WindowsGroupPropertySet> pair in groups)
				{
					AdmObjectReference objectReference = AdmObjectReference.CreateFromCustomId(pair.Value.Name);
					objectReference.SearchResult = CreateSearchResult(pair.Value);
					SetObjectReferenceForGroup(pair.Value, objectReference);
				}
			}

			/// <summary>
			/// Updates only the SID and Name keys; groups asked for by other identifiers stay
			/// unresolved here.
			/// </summary>
			private void SetObjectReferenceForGroup(WindowsGroupPropertySet group, AdmObjectReference objectReference)
			{
				if (ResolvingMap.ContainsKey(group.Sid))
					ResolvingMap[group.Sid] = objectReference;

				if (ResolvingMap.ContainsKey(group.Name))
					ResolvingMap[group.Name] = objectReference;
			}

			/// <summary>
			/// Synthetic group entry with objectGuid, objectClass "group", recipient type details,
			/// cn and displayName.
			/// </summary>
			private static AdmSearchResult CreateSearchResult(WindowsGroupPropertySet group)
			{
				AdmSearchResult retval = new AdmSearchResult(new AdsPath(null, group.DistinguishedName));
				retval.Properties.Add(new AdmSearchResultProperty("objectGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					new object[] { ExtractObjectGuid(group).ToByteArray() }));
				retval.Properties.Add(new AdmSearchResultProperty("objectClass",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { "group" }));
				AddRecipientTypeDetailsAttribute(retval, group.RecipientType);
				retval.Properties.Add(new AdmSearchResultProperty("cn",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { group.Name }));

				if (!string.IsNullOrEmpty(group.DisplayName))
				{
					retval.Properties.Add(new AdmSearchResultProperty("displayName",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { group.DisplayName }));
				}

				return retval;
			}

			/// <summary>
			/// Runs Get-DistributionGroup -Identity once per name, which costs one remote call
			/// each. Only a single, unambiguous match with an Azure id is used. Matched names
			/// resolve to directory principals, or otherwise to custom-id references with a group
			/// search result.
			/// </summary>
			private void ResolveAsGroupsByIdentity(List<string> unresolvedNames)
			{
				Dictionary<string, MailEnabledGroupPropertySet> allGroupsIdentityMap =
					new Dictionary<string, MailEnabledGroupPropertySet>(unresolvedNames.Count,
						StringComparer.OrdinalIgnoreCase);
				Dictionary<string, ResolvedPrincipal> azureId2ResolvedPrincipalMap =
					new Dictionary<string, ResolvedPrincipal>(unresolvedNames.Count, StringComparer.OrdinalIgnoreCase);
				using (IPowerShellCommandExecutor executor = CommandExecutorFactory.CreateExecutor(
					(ExchangeOnlineOrganization)Organization, false, null))
				{
					foreach (string name in unresolvedNames)
					{
						// A not-found error from Exchange just skips the name; any other
						// PowerShell error propagates.
						try
						{
							GetDistributionGroupCommand command = new GetDistributionGroupCommand { Identity = name };
							executor.Execute(command);

							ReadOnlyCollection<MailEnabledGroupPropertySet> groups = command.GetResultObjects();
							if (groups.Count == 1)
							{
								MailEnabledGroupPropertySet group = groups[0];
								if (string.IsNullOrEmpty(group.ExternalDirectoryObjectId))
									continue;

								allGroupsIdentityMap[name] = group;
								// A null placeholder records the Azure id; it is replaced below if
								// the directory resolves it.
								azureId2ResolvedPrincipalMap[group.ExternalDirectoryObjectId] = null;
							}
						}
						catch (ExchangeOnlinePSException ex)
							when (ex.IsRemoteExceptionInstanceOf(
								"Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
						{
						}
					}
				}

				if (azureId2ResolvedPrincipalMap.Count == 0)
					return;

				foreach (ResolvedPrincipal pair in ResolvePrincipals(azureId2ResolvedPrincipalMap.Keys))
					azureId2ResolvedPrincipalMap[pair.AzureObjectId] = pair;

				// A placeholder that is still null means the group is not in the directory, so the
				// name gets a synthetic group result instead.
				foreach (KeyValuePair<string, MailEnabledGroupPropertySet> pair in allGroupsIdentityMap)
				{
					AdmObjectReference objectReference;
					if (azureId2ResolvedPrincipalMap.TryGetValue(
							pair.Value.ExternalDirectoryObjectId,
							out ResolvedPrincipal resolvedPrincipal) && resolvedPrincipal != null)
					{
						objectReference = resolvedPrincipal.ToObjectReference();
					}
					else
					{
						objectReference = AdmObjectReference.CreateFromCustomId(pair.Key);
						objectReference.SearchResult = CreateSearchResult(pair.Value);
					}

					ResolvingMap[pair.Key] = objectReference;
				}
			}

			private static AdmSearchResult CreateSearchResult(MailEnabledGroupPropertySet group)
			{
				AdmSearchResult retval = new AdmSearchResult(new AdsPath(null, group.DistinguishedName));
				retval.Properties.Add(new AdmSearchResultProperty("objectClass",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { "group" }));
				retval.Properties.Add(new AdmSearchResultProperty("cn",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { group.Name }));

				if (!string.IsNullOrEmpty(group.DisplayName))
				{
					retval.Properties.Add(new AdmSearchResultProperty("displayName",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new[] { group.DisplayName }));
				}

				return retval;
			}

		    /// <summary>
		    /// Loads objectGuid and objectSid for the given Azure ids. Search results without an
		    /// objectGuid are skipped, so callers treat those ids as unresolved.
		    /// </summary>
		    private List<ResolvedPrincipal> ResolvePrincipals(ICollection<string> azureIds)
		    {
                Dictionary<string, AdmSearchResult> resolveAzureObjectIdsResult =
                    ResolveAzureObjectIds(azureIds, new[] { "objectGuid", "objectSid" });

                List<ResolvedPrincipal> resolvedGroups = new List<ResolvedPrincipal>(resolveAzureObjectIdsResult.Count);
                foreach (KeyValuePair<string, AdmSearchResult> pair in resolveAzureObjectIdsResult)
                {
                    Guid? objectGuid = pair.Value.GetObjectGuid();
                    if (objectGuid != null)
                    {
                        Sid have = pair.Value.GetSidValue("objectSid");
                        ResolvedPrincipal resolvedGroup = new ResolvedPrincipal(objectGuid.Value, pair.Key);
                        if (have != null)
                            resolvedGroup.SetSid(have);

                        resolvedGroups.Add(resolvedGroup);
                    }
                }

                return resolvedGroups;
		    }

            /// <summary>
            /// Pairs a directory object's GUID with the Azure id it was found by. The SID is
            /// optional, and ToObjectReference prefers it over the GUID.
            /// </summary>
            private class ResolvedPrincipal
            {
                public ResolvedPrincipal(Guid objectGuid, string azureObjectId)
                {
                    this.objectGuid = objectGuid;
                    this.azureObjectId = azureObjectId;
                }

                public string AzureObjectId => azureObjectId;

                public void SetSid(Sid value)
                {
                    objectSid = value;
                }

                public AdmObjectReference ToObjectReference()
                {
                    return objectSid == null ?
                        AdmObjectReference.CreateFromGuid(objectGuid) :
                        AdmObjectReference.CreateFromSid(objectSid);
                }

                private readonly Guid objectGuid;
                private Sid objectSid;
                private readonly string azureObjectId;
            }

			#endregion
		}

		#endregion

		#region Filter builders

		#region GetExchangeObjectCommandExecutor

		/// <summary>
		/// Runs one Get-* cmdlet for a list of identifiers, joining per-name filters with -or. The
		/// page is shrunk when Exchange rejects the filter. Results from every page go into one
		/// list, and the list is returned.
		/// </summary>
		private class GetExchangeObjectCommandExecutor<TCmd, TObj>
			where TCmd : GetExchangeObjectCommand<TObj>, new()
			where TObj : PSPropertySet, new()
		{
			public GetExchangeObjectCommandExecutor(IList<string> names,
				GetExchangeObjectFilterBuilder filterBuilder, IPowerShellCommandExecutor commandExecutor)
			{
				this.names = names;
				this.filterBuilder = filterBuilder;
				result = new List<TObj>(this.names.Count);
				this.commandExecutor = commandExecutor;
			}

			public List<TObj> Execute()
			{
				// The first attempt puts every name into a single filter. With no names, the inner
				// Execute returns at once and no cmdlet runs.
				int pageSize = names.Count;

				bool isSucceeded = false;
				while (!isSucceeded)
				{
					try
					{
						Execute(0, pageSize);
						isSucceeded = true;
					}
					catch (ExchangeOnlinePSException ex)
					{
						// Only a filter error is retried, and only while the page holds at least 5
						// names; any other error, or a filter error on a smaller page, is
						// rethrown.
						if (!ex.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Data.Directory.ADFilterException") ||
							pageSize < 5)
							throw;

						// A failing page is executed before any results are added, so retries add
						// no duplicates. Example: 20 names fail, then 11, then 6. The next try
						// uses 4, and a failure there is rethrown.
						pageSize = (pageSize / 2) + 1;
					}
				}

				// Page 0 succeeded with the final size, so the remaining pages run at that size.
				// Example: 20 names with size 6 run pages 1 to 3, covering names 6–11, 12–17 and
				// 18–19.
				if (pageSize < names.Count)
				{
					for (int page = 1; (page * pageSize) < names.Count; page++)
						Execute(page, pageSize);
				}

				return result;
			}

			private void Execute(int pageNumber, int pageSize)
			{
				// A page starting past the end runs no cmdlet.
				int startIndex = pageNumber * pageSize;
				if (startIndex >= names.Count)
					return;

				TCmd commandExecutor = new TCmd();

				StringBuilder filterStringBuilder = new StringBuilder();
				for (int i = 0; i < pageSize; i++)
				{
					int pagedIndex = startIndex + i;
					// Stops early on the last, partial page.
					if (pagedIndex == names.Count)
						break;

					if (i != 0)
						filterStringBuilder.Append(" -or ");

					filterBuilder.AppendFilter(filterStringBuilder, names[pagedIndex]);
				}

				// A fresh command object is built per page, and its filter is the OR of this
				// page's names.
				commandExecutor.Filter = filterStringBuilder.ToString();
				this.commandExecutor.Execute(commandExecutor);
				result.AddRange(commandExecutor.GetResultObjects());
			}

			private readonly IList<string> names;
			private readonly GetExchangeObjectFilterBuilder filterBuilder;
			private readonly IPowerShellCommandExecutor commandExecutor;
			private readonly List<TObj> result;
		}

		#endregion

		#region Filter builder classes

		/// <summary>
		/// Turns one identifier into a single PowerShell filter clause for the paging executor.
		/// </summary>
		private abstract class GetExchangeObjectFilterBuilder
		{
			public abstract void AppendFilter(StringBuilder resultBuilder, string name);
		}

		/// <summary>
		/// Always matches on Name. When the identifier parses as a GUID, it also matches on Guid,
		/// ExchangeObjectId or ExternalDirectoryObjectId in the "D" form.
		/// </summary>
		private class NameOrGuidFilterBuilder : GetExchangeObjectFilterBuilder
		{
			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Name -eq '{0}'",
					PowerShellHelper.EncodeString(name));
				if (Guid.TryParse(name, out Guid objectGuid))
				{
					resultBuilder.Append(" -or ");
					resultBuilder.AppendFormat(CultureInfo.InvariantCulture,
						"Guid -eq '{0}' -or ExchangeObjectId -eq '{0}' -or ExternalDirectoryObjectId -eq '{0}'",
						objectGuid.ToString("D", CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Inserts the value as it is, so callers pass GUID strings such as the "D" forms built by
		/// the group lookup.
		/// </summary>
		private class GuidFilterBuilder : GetExchangeObjectFilterBuilder
		{
			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Guid -eq '{0}'", name);
			}
		}

		/// <summary>
		/// Chooses the attribute to match from the identifier's parsed type: Sid for SIDs,
		/// WindowsEmailAddress for SMTP addresses, UserPrincipalName for Kerberos-style names when
		/// allowed, and Name otherwise.
		/// </summary>
		private class PrincipalNameFilterBuilder : GetExchangeObjectFilterBuilder
		{
			public PrincipalNameFilterBuilder(bool canHaveKerberosStyle)
			{
				this.canHaveKerberosStyle = canHaveKerberosStyle;
			}

			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				SecurityPrincipalId principalId = SecurityPrincipalId.Parse(name);
				// The SID and SMTP clauses use the parsed value, not the raw identifier.
				if (principalId.IdType == SecurityPrincipalIdType.Sid)
				{
					resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Sid -eq '{0}'",
						PowerShellHelper.EncodeString(principalId.Value));
					return;
				}

				if (principalId.IdType == SecurityPrincipalIdType.SmtpAddress)
				{
					resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "WindowsEmailAddress -eq '{0}'",
						PowerShellHelper.EncodeString(principalId.Value));
					return;
				}

				PrincipalCracker nameParsed;
				// The UPN and Name clauses quote the original identifier.
				if (canHaveKerberosStyle && PrincipalCracker.TryParse(name, out nameParsed) &&
					nameParsed.Style == PrincipalStyle.Kerberos)
				{
					resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "UserPrincipalName -eq '{0}'",
						PowerShellHelper.EncodeString(name));
				}
				else
				{
					resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "Name -eq '{0}'",
						PowerShellHelper.EncodeString(name));
				}
			}

			private readonly bool canHaveKerberosStyle;
		}

		/// <summary>
		/// Matches LegacyExchangeDN exactly, with the value quoted through the PowerShell string
		/// encoder.
		/// </summary>
		private class LegacyExchangeDNFilterBuilder : GetExchangeObjectFilterBuilder
		{
			public override void AppendFilter(StringBuilder resultBuilder, string name)
			{
				resultBuilder.AppendFormat(CultureInfo.InvariantCulture, "LegacyExchangeDN -eq '{0}'",
					PowerShellHelper.EncodeString(name));
			}
		}

		#endregion

		#endregion
	}
}
