namespace Daldalio.Adaxes.Directory.Connectors.Azure;

/// <summary>
/// Stores license information used by users. 
/// </summary>
internal class AzureADSku
{
    /// <summary>
    /// SKU ID of the product.
    /// </summary>
    public Guid SkuId { get; }

    /// <summary>
    /// Service plans that are included in the subscribed SKU.
    /// </summary>
    public IReadOnlyList<AzureADServicePlan> Services { get; }

    /// <summary>
    /// Services may be empty for a SKU the tenant has no subscription to.
    /// </summary>
    public AzureADSku(Guid skuId, IReadOnlyList<AzureADServicePlan> services)
    {
        SkuId = skuId;
        Services = services;
    }
}
