using Microsoft.Graph;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.SubscribedSkus;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

/// <summary>
/// Caches SKUs per domain. Domain names are matched case-insensitively. Cached entries are only
/// added, never refreshed.
/// </summary>
internal class AzureADSubscribedSkuProvider
{
    private static readonly Lazy<AzureADSubscribedSkuProvider> instance = new Lazy<AzureADSubscribedSkuProvider>(() => new AzureADSubscribedSkuProvider(GraphServiceClientProvider.Instance));

    private readonly IGraphServiceClientProvider clientProvider;
    private readonly Dictionary<string, Dictionary<Guid, AzureADSku>> cache = new Dictionary<string, Dictionary<Guid, AzureADSku>>(StringComparer.OrdinalIgnoreCase);

    public AzureADSubscribedSkuProvider(IGraphServiceClientProvider clientProvider)
    {
        this.clientProvider = clientProvider;
    }

    public static AzureADSubscribedSkuProvider Instance => instance.Value;

    /// <summary>
    /// Never returns null. An unknown SKU is stored with no service plans after at most one fresh
    /// fetch.
    /// </summary>
    public async Task<AzureADSku> GetSku(string domainName, Guid skuId, CancellationToken cancellationToken)
    {
        bool loadedFromCache;
        Dictionary<Guid, AzureADSku> domainSkus;
        Dictionary<Guid, AzureADSku> fetchedDomainSkus = null;
        lock (cache)
        {
            loadedFromCache = cache.TryGetValue(domainName, out domainSkus);
        }

        if (!loadedFromCache)
        {
            // Fetched outside the lock, so two callers may both fetch. The first one to store its
            // result wins.
            fetchedDomainSkus = await FetchDomainSkus(domainName, cancellationToken);

            lock (cache)
            {
                // Another caller stored its result first. That data may predate this call, so it
                // is treated as cached.
                if (cache.TryGetValue(domainName, out var cachedDomainSkus))
                {
                    domainSkus = cachedDomainSkus;
                    loadedFromCache = true;
                }
                else
                {
                    domainSkus = fetchedDomainSkus;
                    cache.Add(domainName, domainSkus);
                }
            }
        }

        // Each domain's dictionary is locked on its own, so one domain's lookups do not block
        // others.
        lock (domainSkus)
        {
            if (domainSkus.TryGetValue(skuId, out var sku))
            {
                return sku;
            }

            // The data was just fetched and does not list this SKU, so another fetch would not
            // help.
            if (!loadedFromCache)
            {
                // no need to fetch data from Graph API since we have already done that and the sku should be known
                sku = new AzureADSku(skuId, [/* no service plans because this service plan is not licensed */]);
                domainSkus.Add(skuId, sku);
                return sku;
            }
        }

        // fetched cached data does not contain the SKU, but we have not tried to fetch up-to-date data from Graph API
        // this call will give us up-to-date data in the most of cases
        fetchedDomainSkus ??= await FetchDomainSkus(domainName, cancellationToken);
        // Only adds SKUs that are missing. Existing entries, including empty placeholders, are
        // kept.
        lock (domainSkus)
        {
            foreach (var fetchedSku in fetchedDomainSkus)
            {
                if (!domainSkus.ContainsKey(fetchedSku.Key))
                {
                    domainSkus.Add(fetchedSku.Key, fetchedSku.Value);
                }
            }

            if (domainSkus.TryGetValue(skuId, out var sku))
            {
                return sku;
            }

            // no need to fetch data from Graph API since we have already done that maybe twice and the sku should be known
            sku = new AzureADSku(skuId, [/* no service plans because this service plan is not licensed */]);
            domainSkus.Add(skuId, sku);
            return sku;
        }
    }

    /// <summary>
    /// Pages through all subscribed SKUs. Entries with no SkuId are skipped.
    /// </summary>
    private async Task<Dictionary<Guid, AzureADSku>> FetchDomainSkus(string domainName, CancellationToken cancellationToken)
    {
        var result = new Dictionary<Guid, AzureADSku>();
        var client = clientProvider.GetForDomain(domainName);
        SubscribedSkuCollectionResponse response = await client.SubscribedSkus
            .GetAsync(null, cancellationToken).ToComException().ConfigureAwait(false);

        var pageIterator = PageIterator<SubscribedSku, SubscribedSkuCollectionResponse>.CreatePageIterator(client, response, subscribedSku =>
        {
            if (!subscribedSku.SkuId.HasValue)
            {
                return true;
            }

            var services = CreateServices(subscribedSku);
            var sku = new AzureADSku(subscribedSku.SkuId.Value, services);
            // Add throws on a duplicate SkuId across pages.
            result.Add(sku.SkuId, sku);

            return true;
        });

        await pageIterator.IterateAsync(cancellationToken).ConfigureAwait(false);

        return result;
    }

    private static IReadOnlyList<AzureADServicePlan> CreateServices(SubscribedSku subscribedSku)
    {
        if (subscribedSku.ServicePlans == null)
        {
            // Null plans become an empty list so that Services is never null.
            return Array.Empty<AzureADServicePlan>();
        }

        var servicePlans = new List<AzureADServicePlan>();
        foreach (var servicePlanInfo in subscribedSku.ServicePlans)
        {
            // Plans with no id are dropped.
            if (servicePlanInfo.ServicePlanId == null)
            {
                continue;
            }

            var disabled = StringComparer.Ordinal.Equals(servicePlanInfo.ProvisioningStatus, "Disabled");
            servicePlans.Add(new AzureADServicePlan(servicePlanInfo.ServicePlanId.Value, servicePlanInfo.ServicePlanName, !disabled));
        }
        return servicePlans.AsReadOnly();
    }
}
