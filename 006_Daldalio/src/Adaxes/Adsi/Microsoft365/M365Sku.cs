/*
 * Holds an immutable snapshot of one subscription SKU: its identifiers, unit counts, optional
 * custom name, enabled flag and read-only list of services. An instance is built from explicit
 * values, from a prototype, or from a directory object through AdmM365SkuHelper, and
 * SaveToAdmObject writes it back through the same helper. The display name, sorted service view,
 * Exchange check and service ids are derived from these fields each time they are asked for.
 */
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

/// <summary>
/// Represent information about the Office 365 or Microsoft 365 subscription SKU (license).
/// </summary>
internal class M365Sku
{
    #region Constructors

    /// <summary>
    /// Copies every field and builds a new AdmM365Service from each of the prototype's services, so
    /// the copy does not share the prototype's service list.
    /// </summary>
    public M365Sku( M365Sku prototype )
    {
        if( prototype == null )
        {
            throw new ArgumentNullException( nameof( prototype ) );
        }

        this.skuId = prototype.skuId;
        this.accountSkuId = prototype.accountSkuId;
        this.skuPartNumber = prototype.skuPartNumber;
        this.totalUnits = prototype.totalUnits;
        this.consumedUnits = prototype.consumedUnits;
        this.customDisplayName = prototype.customDisplayName;
        this.enabled = prototype.enabled;

        var services = new List<AdmM365Service>( prototype.Services.Count );
        foreach( var admService in prototype.Services )
        {
            var service = new AdmM365Service( admService );
            services.Add( service );
        }
        this.services = services.AsReadOnly();
    }

    public M365Sku( Guid skuId, string accountSkuId, string skuPartNumber,
        int totalUnits, int consumedUnits, string? customDisplayName, bool enabled,
        IEnumerable<AdmM365Service> services )
    {
        this.skuId = skuId;
        this.accountSkuId = accountSkuId;
        this.skuPartNumber = skuPartNumber;
        this.totalUnits = totalUnits;
        this.consumedUnits = consumedUnits;
        this.customDisplayName = customDisplayName;
        this.enabled = enabled;

        // The sequence is copied into a new list, so later changes to the caller's collection do
        // not show through Services.
        var serviceList = new List<AdmM365Service>( services );
        this.services = serviceList.AsReadOnly();
    }

    public M365Sku( IAdmObject admObject )
    {
        var skuIdStr = AdmM365SkuHelper.GetSkuId( admObject );
        // When the stored id is null or empty, skuId stays Guid.Empty; a non-empty string that is
        // not a valid GUID makes the Guid constructor throw.
        if( !string.IsNullOrEmpty( skuIdStr ) )
        {
            skuId = new Guid( skuIdStr );
        }
        accountSkuId = AdmM365SkuHelper.GetAccountSkuId( admObject );
        skuPartNumber = AdmM365SkuHelper.GetSkuPartNumber( admObject );
        totalUnits = AdmM365SkuHelper.GetTotalUnits( admObject );
        consumedUnits = AdmM365SkuHelper.GetConsumedUnits( admObject );
        customDisplayName = AdmM365SkuHelper.GetCustomDisplayName( admObject );
        enabled = AdmM365SkuHelper.GetEnabled( admObject );
        var servicesArr = AdmM365SkuHelper.GetServicesCore( admObject );
        // The array returned by the helper is wrapped without copying.
        services = new ReadOnlyCollection<AdmM365Service>( servicesArr );
    }

    #endregion

    #region Public API

    public Guid SkuId => skuId;
    public string AccountSkuId => accountSkuId;
    public string SkuPartNumber => skuPartNumber;
    public int TotalUnits => totalUnits;
    public int ConsumedUnits => consumedUnits;
    public bool Enabled => enabled;

    /// <summary>
    /// The collection is read-only, so Add or Remove through this IList throws
    /// NotSupportedException.
    /// </summary>
    public IList<AdmM365Service> Services => services;

    /// <summary>
    /// The custom display name if not empty, otherwise DefaultDisplayName
    /// </summary>
    public string DisplayName =>
        !string.IsNullOrEmpty( customDisplayName ) ? customDisplayName : DefaultDisplayName;

    public string? CustomDisplayName => customDisplayName;

    public string DefaultDisplayName => ServiceDisplayNameProvider.GetServicePlanDisplayName( skuPartNumber );

    /// <summary>
    /// Returns a sorted copy; the stored service order is left unchanged.
    /// </summary>
    public AdmM365Service[] GetServicesSorted()
    {
        var services = new AdmM365Service[this.services.Count];
        this.services.CopyTo( services, 0 );

        Array.Sort( services, AdmM365ServiceComparer.Instance );

        return services;
    }

    public bool HasExchangeService()
    {
        // Counts disabled services as well as enabled ones.
        return HasExchangeService( false );
    }

    public bool HasExchangeService( bool checkEnabledOnlyServices )
    {
        // The ignore list is read from configuration on every call and handed to each service's
        // own check; the first match returns true.
        var ignoreServices = M365ConfigurationSettings.Instance.IgnoreExchangeServices;
        foreach( var s in services )
        {
            if( checkEnabledOnlyServices && !s.Enabled )
            {
                continue;
            }

            if( s.IsExchangeService( ignoreServices ) )
            {
                return true;
            }
        }

        return false;
    }

    public void SaveToAdmObject( IAdmObject admObject )
    {
        var admSkuInfoHolder = new AdmM365SkuInfoHolder
        {
            AccountSkuId = accountSkuId,
            TotalUnits = totalUnits,
            ConsumedUnits = consumedUnits,
            SkuId = skuId,
            SkuPartNumber = skuPartNumber,
        };

        // The core SKU fields are written and committed by the first SetInfo, and only then are
        // the custom name, enabled flag and services written and committed by a second SetInfo.
        AdmM365SkuHelper.SetSkuInfo( admObject, admSkuInfoHolder );

        ( ( IADs ) admObject ).SetInfo();
        AdmM365SkuHelper.SetCustomDisplayName( admObject, customDisplayName );
        AdmM365SkuHelper.SetEnabled( admObject, enabled );
        AdmM365SkuHelper.SetServices( admObject, services );

        ( ( IADs ) admObject ).SetInfo();
    }

    public AdmM365SkuInfo ToAdmSkuInfo()
    {
        // Passes the resolved DisplayName, so an empty custom name becomes the default name; the
        // enabled flag and services are not carried over.
        return new AdmM365SkuInfo( skuId, accountSkuId, skuPartNumber,
            totalUnits, consumedUnits, DisplayName );
    }

    internal string GetServiceId( string serviceName )
    {
        return GetServiceId( SkuPartNumber, serviceName );
    }

    internal static string GetServiceId( string skuPartNumber,
        string serviceName )
    {
        // Joined with no separator: part number ENTERPRISEPACK and service EXCHANGE_S_ENTERPRISE
        // give ENTERPRISEPACKEXCHANGE_S_ENTERPRISE.
        return skuPartNumber + serviceName;
    }
    #endregion

    private readonly Guid skuId;
    private readonly string accountSkuId;
    private readonly string skuPartNumber;
    private readonly int totalUnits;
    private readonly int consumedUnits;
    private readonly string? customDisplayName;
    private readonly bool enabled;
    private readonly ReadOnlyCollection<AdmM365Service> services;
}
