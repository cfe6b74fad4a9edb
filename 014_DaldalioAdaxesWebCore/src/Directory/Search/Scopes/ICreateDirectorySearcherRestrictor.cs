/*
 * Returns the criteria a searcher uses after this restrictor has adjusted the given ones.
 */
using Daldalio.Adaxes.Directory.Criteria;


namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria;
    public interface ICreateDirectorySearcherRestrictor
    {
        Criteria EnsureCriteriaSafe(Criteria criteria);
    }
}
