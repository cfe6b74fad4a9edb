/*
 * Holds a read-only list of organizations and builds the query helper over them lazily.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

/// <summary>
/// Represents an Exchange configuration object.
/// </summary>
internal class ExchangeConfiguration(IList<ExchangeOrganization> organizations)
{
    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public ReadOnlyCollection<ExchangeOrganization> Organizations => this.organizations;

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public ExchangeConfigurationQueries Queries
    {
        get
        {
            // Two threads may both build an instance here; CompareExchange stores only the first
            // one, and every caller then returns the stored field, so all callers share one
            // instance.
            if (this.queries == null)
            {
                var queries = new ExchangeConfigurationQueries(this.organizations);
                Interlocked.CompareExchange(ref this.queries, queries, null);
            }
            return this.queries;
        }
    }

    //⌬
    // Internals
    //⌬

    private readonly ReadOnlyCollection<ExchangeOrganization> organizations = new(organizations);
    private ExchangeConfigurationQueries queries;
}
