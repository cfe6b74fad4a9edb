/*
 * Answers Exchange Online questions for objects behind the Azure AD directory connector: recipient
 * type, Exchange organization and recipient id. Attributes are read through Connector.GetObject
 * and classified by objectClass, msExchRecipientTypeDetails and adm-AzureGroupType. A licensed
 * user with no conclusive details value may be looked up in Exchange Online through PowerShell,
 * and the answer is cached in the domain's backend store. SendMessage lets a mailbox conversion
 * write the new type straight into that cache. Database and linked-mailbox lookups return null,
 * and the remote-mailbox check throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

internal class AzureADExchangeOperations : DirectoryConnectorExchangeOperations<AzureADDirectoryConnector>
{
	/// <summary>
	/// Every attribute CalculateRecipientType reads; callers add these to their own attribute lists
	/// before fetching the object.
	/// </summary>
	internal static readonly string[] AttributesRequiredForRecipientType = ["objectClass", "msExchRecipientTypeDetails", "adm-AzureGroupType"];

	/// <summary>
	/// Creates the PowerShell executors that UpdateUserRecipientType uses to ask Exchange Online
	/// for a recipient's type.
	/// </summary>
	private readonly IPowerShellCommandExecutorFactory commandExecutorFactory;

	public AzureADExchangeOperations(AzureADDirectoryConnector connector, IPowerShellCommandExecutorFactory commandExecutorFactory)
		: base(connector)
	{
		this.commandExecutorFactory = commandExecutorFactory;
	}

	public override string GetExchangeOnlineRecipientId(AdsPath objectPath, DirectoryConnectorOperationContext context)
	{
		return GetExchangeOnlineRecipientId((string[] requiredAttributes) => Connector.GetObject(objectPath, requiredAttributes, false, context), context);
	}

	public override ExchangeRecipientInfo GetRecipientInfo(AdsPath objectPath, GetExchangeRecipientInfoOptions options, DirectoryConnectorOperationContext context)
	{
        // Classification and on-premises sync attributes are loaded in one fetch; a null result
        // means no object, and null is returned.
        AdmSearchResult? val = Connector.GetObject(objectPath, [.. AttributesRequiredForRecipientType, "onPremisesObjectGuid", "onPremisesDomainName"], true, context);
		if (val == null)
		{
			return null;
		}
		// Object's server maps to a managed domain, which maps to a Microsoft 365 organization; if
		// either lookup fails, null is returned rather than an info with no organization.
		if (!ManagedDomainServices.TryGetManagedDomain(Connector.GetServerInfo(val.AdsPath.Server).DomainName, out ManagedDomain managedDomain))
		{
			return null;
		}
		AzureADManagedDomain domain = (AzureADManagedDomain)managedDomain;
		if (!ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries.TryGetM365Organization(domain.Guid, out ExchangeOnlineOrganization organization))
		{
			return null;
		}
		// Options pass through unchanged; with FastResult, a licensed user without conclusive
		// details is reported as UserMailbox without a PowerShell call.
		ExchangeRecipientType exchangeRecipientType = CalculateRecipientType(val, options, context);
		ExchangeRecipientSyncSourceOptions exchangeRecipientSyncSourceOptions = default;
		Guid? guidValue = val.GetGuidValue("onPremisesObjectGuid");
		string value = val.GetValue<string>("onPremisesDomainName");
		// An object counts as synced only when both onPremisesObjectGuid and onPremisesDomainName
		// are present. MasterOnPremise is added only when that domain is managed and operating,
		// and its forest's Exchange organization has a hybrid configuration. Example: both values
		// set but the domain is not operating, so only SyncedObject.
		if (guidValue.HasValue && value != null)
		{
			exchangeRecipientSyncSourceOptions |= ExchangeRecipientSyncSourceOptions.SyncedObject;
			if (ManagedDomainServices.TryGetManagedDomain(value, out ManagedDomain managedDomain2) && managedDomain2.Status.IsOperating && DirectoryConnectorExchangeOperations<AzureADDirectoryConnector>.ExchangeConfiguration.Queries.TryGetOnPremiseOrganization(managedDomain2.ForestName, out OnPremiseExchangeOrganization hybridOrganization) && hybridOrganization.HasHybridConfiguration)
			{
				exchangeRecipientSyncSourceOptions |= ExchangeRecipientSyncSourceOptions.MasterOnPremise;
			}
		}
		// Version is Exchange Online whenever any recipient type was found; for None the version
		// is unknown but the organization is still attached.
		return new ExchangeRecipientInfo(exchangeRecipientType, (exchangeRecipientType != ExchangeRecipientType.None) ? ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE : ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN, organization, null)
		{
			SyncSourceOptions = exchangeRecipientSyncSourceOptions
		};
	}

    public override void UpdateRecipientInfoCache(AdsPath objectPath, DirectoryConnectorOperationContext context)
    {
        // Only objectClass is needed here, to decide which objects get refreshed.
        AdmSearchResult? val = Connector.GetObject(objectPath, ["objectClass"], true, context);
        if (val == null)
        {
            return;
        }
        // Only users and room or equipment mailboxes are refreshed, and groups are skipped. A
        // missing object is skipped before ObjectType is read.
        if (StringComparer.OrdinalIgnoreCase.Equals(val.ObjectType, "user") || StringComparer.OrdinalIgnoreCase.Equals(val.ObjectType, "adm-RoomMailbox") || StringComparer.OrdinalIgnoreCase.Equals(val.ObjectType, "adm-EquipmentMailbox"))
        {
            // Return value is ignored; the call's effect is the recipient type it saves to the
            // backend store.
            UpdateUserRecipientType(objectPath, context);
        }
    }

	/// <summary>
	/// No mailbox database is reported for Azure AD objects, so callers always receive null; the
	/// archive lookup below behaves the same.
	/// </summary>
	public override ExchangeMailboxDatabase GetMailboxDatabase(AdsPath objectPath, DirectoryConnectorOperationContext context)
	{
		return null;
	}

	public override ExchangeMailboxDatabase GetArchiveMailboxDatabase(AdsPath objectPath, DirectoryConnectorOperationContext context)
	{
		return null;
	}

	public override ExchangeOrganization GetRecipientOrganization(AdsPath objectPath, ExchangeLocation location, DirectoryConnectorOperationContext context)
	{
		// For the Exchange Online location, the organization comes from the object's domain alone,
		// without reading the object; the cast requires that domain to be an Azure AD managed
		// domain.
		ExchangeConfigurationQueries queries = ExchangeConfigurationCache.Instance.ExchangeConfiguration.Queries;
		if (location == ExchangeLocation.ExchangeOnline)
		{
			AzureADManagedDomain domain = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomain(Connector.GetServerInfo(objectPath.Server).DomainName);
			if (!queries.TryGetM365Organization(domain.Guid, out ExchangeOnlineOrganization org))
			{
				return null;
			}
			return org;
		}
		// Any other location follows onPremisesDomainName to an operating managed domain, then to
		// its forest's Exchange organization; each failed step returns null.
		string value = Connector.GetObject(objectPath, ["onPremisesDomainName"], true, context).GetValue<string>("onPremisesDomainName");
		if (string.IsNullOrEmpty(value))
		{
			return null;
		}
		if (!ManagedDomainServices.TryGetManagedDomain(value, out ManagedDomain managedDomain) || !managedDomain.Status.IsOperating)
		{
			return null;
		}
		// A managed domain that is not OnPremise has no on-premises Exchange organization to look
		// up.
		if (managedDomain.DirectoryType != DirectoryType.OnPremise)
		{
			return null;
		}
		if (!queries.TryGetOnPremiseOrganization(managedDomain.ForestName, out OnPremiseExchangeOrganization org2))
		{
			return null;
		}
		return org2;
	}

	public override bool HasRemoteMailbox(AdsPath objectPath, DirectoryConnectorOperationContext context)
	{
		// Callers get an exception rather than false, so the check is never silently answered for
		// Azure AD.
		throw new UnwillingToPerformException(DirectoryStrings.OperationNotSupportedAzureAD);
	}

	public override AdmSearchResult FindLinkedMailbox(AdsPath objectPath, string[] propertiesToLoad, DirectoryConnectorOperationContext context)
	{
		return null;
	}

	public override void SendMessage(AdsPath objectPath, ExchangeRecipientMessage message, DirectoryConnectorOperationContext context)
	{
		// Only the conversion message is handled and other names are ignored; its payload must be
		// a boxed ADM_MAILBOXTYPEFORCONVERSION_ENUM for the cast to succeed.
		if (message.Name == "online mailbox converted")
		{
			OnOnlineMailboxConverted(objectPath, (ADM_MAILBOXTYPEFORCONVERSION_ENUM)message.Payload);
		}
	}

	/// <summary>
	/// Callers supply how the object is fetched; the provider receives adm-AzureId plus the
	/// classification attributes.
	/// </summary>
	public string GetExchangeOnlineRecipientId(Func<string[], AdmSearchResult> objectProvider, DirectoryConnectorOperationContext context)
	{
		List<string> list = new List<string> { "adm-AzureId" };
		list.AddRange(AttributesRequiredForRecipientType);
		AdmSearchResult admSearchResult = objectProvider(list.ToArray());
		if (admSearchResult == null)
		{
			return null;
		}
		// Result is discarded; with FastResult, classification may read license data but makes no
		// Exchange Online query and saves nothing.
		CalculateRecipientType(admSearchResult, GetExchangeRecipientInfoOptions.FastResult, context);
		return admSearchResult.GetValue<string>("adm-AzureId");
	}

	private ExchangeRecipientType CalculateRecipientType(AdmSearchResult recipient, GetExchangeRecipientInfoOptions options, DirectoryConnectorOperationContext context)
	{
		// Groups are classified by adm-AzureGroupType alone: distribution and mail-enabled
		// security groups are MailGroup, Microsoft 365 groups are UnifiedGroup, and other group
		// types are not recipients.
		if (StringComparer.OrdinalIgnoreCase.Equals(recipient.ObjectType, "group"))
		{
			AzureADGroupType groupType = (AzureADGroupType)recipient.GetValue<int>("adm-AzureGroupType");
			if (groupType == AzureADGroupType.Distribution || groupType == AzureADGroupType.MailEnabledSecurity)
			{
				return ExchangeRecipientType.MailGroup;
			}
			if (groupType == AzureADGroupType.Microsoft365)
			{
				return ExchangeRecipientType.UnifiedGroup;
			}
			return ExchangeRecipientType.None;
		}
		// Room and equipment mailboxes are known from objectClass alone; any objectClass other
		// than these four and user yields None.
		if (StringComparer.OrdinalIgnoreCase.Equals(recipient.ObjectType, "adm-RoomMailbox"))
		{
			return ExchangeRecipientType.RoomMailbox;
		}
		if (StringComparer.OrdinalIgnoreCase.Equals(recipient.ObjectType, "adm-EquipmentMailbox"))
		{
			return ExchangeRecipientType.EquipmentMailbox;
		}
		if (StringComparer.OrdinalIgnoreCase.Equals(recipient.ObjectType, "user"))
		{
			return CalculateUserRecipientType(recipient, options, context);
		}
		return ExchangeRecipientType.None;
	}

	private ExchangeRecipientType CalculateUserRecipientType(AdmSearchResult recipient, GetExchangeRecipientInfoOptions options, DirectoryConnectorOperationContext context)
	{
		// Details values 1 and 4 decide the type before any license check. A user with 128 and an
		// Exchange license takes the license branch, so 128 gives MailUser only for unlicensed
		// users.
		long value = recipient.GetValue<long>("msExchRecipientTypeDetails");
		if (value == 1L)
		{
			return ExchangeRecipientType.UserMailbox;
		}
		if (value == 4L)
		{
			return ExchangeRecipientType.SharedMailbox;
		}
		// A licensed user without value 1 or 4 may have a mailbox the cached details do not show
		// yet; full mode asks Exchange Online and caches the answer.
		if (DetermineHasExchangeLicense(recipient.AdsPath))
		{
			if ((options & GetExchangeRecipientInfoOptions.FastResult) != 0)
			{
				return ExchangeRecipientType.UserMailbox;
			}
			ExchangeRecipientType exchangeRecipientType = UpdateUserRecipientType(recipient.AdsPath, context);
			if (IsMailboxType(exchangeRecipientType))
			{
				return exchangeRecipientType;
			}
			// Exchange Online reported no mailbox type. ThrowException raises NotReady to report
			// that the mailbox is not created yet; otherwise the license is taken as enough and
			// UserMailbox is returned.
			if ((options & GetExchangeRecipientInfoOptions.ThrowException) != 0)
			{
				throw new NotReadyException(AdsiStrings.ErrorMailboxNotCreatedYet);
			}
			return ExchangeRecipientType.UserMailbox;
		}
		if (value == 128L)
		{
			return ExchangeRecipientType.MailUser;
		}
		return ExchangeRecipientType.None;
	}

	private static void OnOnlineMailboxConverted(AdsPath objectPath, ADM_MAILBOXTYPEFORCONVERSION_ENUM newType)
	{
		// Each conversion target maps to a mailbox type; any other value returns without touching
		// the cache.
		ExchangeRecipientType recipientType;
		switch (newType)
		{
			case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
				recipientType = ExchangeRecipientType.UserMailbox;
				break;
			case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
				recipientType = ExchangeRecipientType.SharedMailbox;
				break;
			case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
				recipientType = ExchangeRecipientType.RoomMailbox;
				break;
			case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
				recipientType = ExchangeRecipientType.EquipmentMailbox;
				break;
			default:
				return;
		}
		// Records the converted type in the backend store without querying Exchange Online.
		SaveRecipientType(objectPath, recipientType);
	}

	/// <summary>
	/// Only the four mailbox kinds count here; MailUser, MailGroup, UnifiedGroup and None do not.
	/// </summary>
	private static bool IsMailboxType(ExchangeRecipientType recipientType)
	{
		return recipientType switch
		{
			ExchangeRecipientType.EquipmentMailbox => true, 
			ExchangeRecipientType.RoomMailbox => true, 
			ExchangeRecipientType.SharedMailbox => true, 
			ExchangeRecipientType.UserMailbox => true, 
			_ => false, 
		};
	}

	private ExchangeRecipientType UpdateUserRecipientType(AdsPath objectPath, DirectoryConnectorOperationContext context)
	{
		// Operation data is built first so that None can be saved even when no organization
		// exists.
		AzureADOperationData operationData = new AzureADOperationData(objectPath, Connector, context);
		ExchangeOnlineOrganization exchangeOnlineOrganization = (ExchangeOnlineOrganization)GetRecipientOrganization(objectPath, ExchangeLocation.ExchangeOnline, context);
		if (exchangeOnlineOrganization == null)
		{
			// Saving None overwrites any type cached earlier. An empty ObjectId below returns None
			// without saving anything.
			SaveRecipientType(operationData, ExchangeRecipientType.None);
			return ExchangeRecipientType.None;
		}
		if (string.IsNullOrEmpty(operationData.ObjectId))
		{
			return ExchangeRecipientType.None;
		}
		using ExchangePowerShellQueries exchangePowerShellQueries = new ExchangePowerShellQueries(commandExecutorFactory.CreateExecutor(exchangeOnlineOrganization, false, (IM365TenantManager)null), true);
		ExchangeRecipientType recipientType = exchangePowerShellQueries.GetRecipientType(operationData.ObjectId);
		SaveRecipientType(operationData, recipientType);
		return recipientType;
	}

	/// <summary>
	/// Path-only overload resolves the domain from the path; the operation-data overload reuses the
	/// domain already resolved. Both write through a new AzureADObjectBackendStore.
	/// </summary>
	private static void SaveRecipientType(AdsPath path, ExchangeRecipientType value)
	{
		AzureADManagedDomain domain = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(path, false);
		SaveRecipientType(path, domain, value);
	}

	private static void SaveRecipientType(AzureADOperationData data, ExchangeRecipientType value)
	{
		SaveRecipientType(data.ObjectPath, data.Domain, value);
	}

	private static void SaveRecipientType(AdsPath path, AzureADManagedDomain domain, ExchangeRecipientType value)
	{
		new AzureADObjectBackendStore(domain).SetRecipientType(path, value);
	}

	/// <summary>
	/// Determines whether a user has an exchange license assigned.
	/// </summary>
	private static bool DetermineHasExchangeLicense(AdsPath objPath)
	{
		AzureADManagedDomain managedDomainFor = (AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(objPath, false);
		AzureADObjectBackendStore azureADObjectBackendStore = new AzureADObjectBackendStore(managedDomainFor);
		// Licenses come from the backend store; an empty array returns false without any SKU
		// lookup.
		AzureADAssignedLicense[] userAssignedLicenses = azureADObjectBackendStore.GetUserAssignedLicenses(objPath);
		if (userAssignedLicenses.Length == 0)
		{
			return false;
		}
		foreach (AzureADAssignedLicense assignedLicense in userAssignedLicenses)
		{
			// SKUs are resolved synchronously, one per license, stopping at the first match.
			// Example: with three licenses where the second includes Exchange, the third SKU is
			// never fetched.
			AzureADSku sku = AzureADSubscribedSkuProvider.Instance.GetSku(managedDomainFor.Name, assignedLicense.SkuId, CancellationToken.None).ExecuteSync();
			if (HasExchangeLicense(sku, assignedLicense))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Determines whether the sku assigned to some user contains Exchange service plan.
	/// </summary>
	private static bool HasExchangeLicense(AzureADSku sku, AzureADAssignedLicense assignedLicense)
	{
		// A plan counts only if the assignment does not disable it (a null DisabledPlans disables
		// none) and IsExchangeService accepts its name given the ignore list. Example: Exchange
		// plan A disabled and Exchange plan B enabled gives true through B.
		IList<string> ignoreExchangeServices = M365ConfigurationSettings.Instance.IgnoreExchangeServices;
		var services = sku.Services;
		foreach (AzureADServicePlan azureADServicePlan in services)
		{
			if (assignedLicense.DisabledPlans == null || Array.IndexOf(assignedLicense.DisabledPlans, azureADServicePlan.Id) < 0)
			{
				string name = azureADServicePlan.Name;
				if (AdmM365Service.IsExchangeService(name, ignoreExchangeServices))
				{
					return true;
				}
			}
		}
		return false;
	}
}
