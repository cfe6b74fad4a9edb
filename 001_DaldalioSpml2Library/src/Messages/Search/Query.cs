/*
 * A SearchQuery subclass that adds no fields; its constructor takes the clauses first and reorders
 * the arguments into the base constructor's basePsoId, scope, targetId, clauses order.
 */
using System.Collections.Generic;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Search
{
    public class Query : SearchQuery
    {
        public Query()
        {
        }

        public Query(IList<QueryClause> queryClauses, PsoIdentifier basePsoId, string targetId, Scope scope)
            : base(basePsoId, scope, targetId, queryClauses)
        {
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj) && obj is Query;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^ 510390636);
        }
    }
}
