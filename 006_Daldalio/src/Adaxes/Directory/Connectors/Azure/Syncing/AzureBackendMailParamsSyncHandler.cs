/*
 * Listens for mail-parameter change events and, for resource mailboxes in an Exchange Online
 * organization with resource capacity modification enabled, writes the capacity value to the Azure
 * AD backend store of the matching object. Init must run before any event is handled, and Cleanup
 * ends handling by disposing the subscription. Each event is filtered and given an Azure AD domain
 * by TryGetCapacityModification, mapped to an Azure object path by ResolveObjectPath, then saved
 * through SaveModificationsOnBackend. Failures while saving are logged, not thrown.
 */
namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

using System;

using Adsi;
using Adsi.Exchange;
using Adsi.Exchange.Configuration;
using Adsi.Utils;

using Configuration;

using Store;

using Utils.EventBus;
using Utils.SystemLog;

internal class AzureBackendMailParamsSyncHandler
{
    /// <summary>
    /// Eagerly created single shared instance; callers reach it through Instance.
    /// </summary>
    private static readonly AzureBackendMailParamsSyncHandler instance = new AzureBackendMailParamsSyncHandler();

    public static AzureBackendMailParamsSyncHandler Instance => instance;

    private IDisposable? eventsSubscription;

    public void Init()
    {
        // The subscription is kept so Cleanup can dispose it and stop further events.
        this.eventsSubscription = EventBus.Instance.Subscribe<MailParametersChangedEvent>(this.OnMailParametersChanged);
    }

    public void Cleanup()
    {
        // Null-conditional, so calling Cleanup before Init does nothing.
        this.eventsSubscription?.Dispose();
    }

    private void OnMailParametersChanged(MailParametersChangedEvent eventArgs)
    {
        // When this returns true, both out values are set and non-null.
        if (!TryGetCapacityModification(eventArgs, out AzureADManagedDomain? azureDomain, out PropertyModification? capacityModification))
        {
            return;
        }

        try
        {
            AzureADObjectBackendStore backendStore = new(azureDomain);
            AdsPath objectPath = ResolveObjectPath(backendStore, eventArgs.ObjectInfo);
            Daldalio.Adaxes.Directory.Connectors.Azure.Executors.PropertyModificationExecutorBase.SaveModificationsOnBackend(backendStore, objectPath, new[] { capacityModification });
        }
        catch (Exception ex)
        {
            // Every exception is caught and logged with the event's object path, so a failed save
            // does not propagate to the event publisher.
            Logger.Log(LogMessagesService.ErrorSyncResourceCapacityToBackend, eventArgs.ObjectInfo.Path, new()
            {
                Exception = ex,
            });
        }
    }

    private static AdsPath ResolveObjectPath(AzureADObjectBackendStore backendStore, AdmObjectInfo objectInfo)
    {
        // A path whose server already names the Azure domain (case-insensitively) is used as is;
        // any other path is bound and replaced by the path of its synced Azure AD object.
        if (StringComparer.OrdinalIgnoreCase.Equals(objectInfo.Path.Server, backendStore.ManagedDomain.Name))
        {
            return objectInfo.Path;
        }

        return AdmObjectBinder
            .BindToObject(objectInfo.Path)
            .GetAzureADSyncedObject(true)
            .ObjectInfo
            .Path;
    }

    private static bool TryGetCapacityModification(
        MailParametersChangedEvent eventArgs,
        out AzureADManagedDomain? azureDomain,
        out PropertyModification? capacityModification)
    {
        azureDomain = null;
        capacityModification = null;

        // Only Exchange Online organizations are synced.
        if (eventArgs.Organization is not ExchangeOnlineOrganization onlineOrganization)
        {
            return false;
        }

        if (eventArgs.Parameters is not AdmExchangeResourceMailboxParameters resourceParams ||
            !resourceParams.ResourceCapacityModificationEnabled)
        {
            return false;
        }

        AzureADManagedDomain? resolvedAzureDomain = null;

        // The domain found by the organization's tenant id is tried first and must be an operating
        // Azure AD domain; otherwise the domain managing the object's path is used under the same
        // conditions.
        if (ManagedDomainServices.TryGetManagedDomain(onlineOrganization.TenantId, out ManagedDomain? organizationDomain) &&
            organizationDomain is AzureADManagedDomain azureADDomain &&
            azureADDomain.Status.IsOperating)
        {
            resolvedAzureDomain = azureADDomain;
        }
        else
        {
            AzureADManagedDomain? byPath = ManagedDomainServices.GetManagedDomainFor(eventArgs.ObjectInfo.Path) as AzureADManagedDomain;
            if (byPath != null && byPath.Status.IsOperating)
            {
                resolvedAzureDomain = byPath;
            }
        }

        if (resolvedAzureDomain is null)
        {
            return false;
        }

        azureDomain = resolvedAzureDomain;
        capacityModification = CreateCapacityModification(resourceParams.ResourceCapacityInternal);

        return true;
    }

    /// <summary>
    /// A null capacity clears msExchResourceCapacity; a value such as 10 updates the attribute to
    /// 10.
    /// </summary>
    private static PropertyModification CreateCapacityModification(int? capacity)
    {
        if (capacity is null)
        {
            return new PropertyModification(
                "msExchResourceCapacity",
                Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_INTEGER,
                Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR);
        }

        return new PropertyModification(
            "msExchResourceCapacity",
            Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_INTEGER,
            Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
            capacity.Value);
    }
}
