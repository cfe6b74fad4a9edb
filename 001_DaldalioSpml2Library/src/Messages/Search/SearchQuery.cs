/*
 * Describes what a search covers: a base PSO to start from, a target ID, a scope and a list of
 * query clauses, all layered on Extensible. Clauses are kept in an OpenContentWrapCollection
 * created with this query as its argument, either when the constructor copies a given list or
 * lazily on the first read of QueryClauses. Equals compares every part, the clauses through
 * CollectionEqualityComparer. GetHashCode covers only the base PSO, target and scope, which still
 * gives equal queries equal hashes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Messages.Search
{
    public class SearchQuery : Extensible
    {
        private PsoIdentifier basePsoId;
        private string targetId;
        private Scope scope;
        private OpenContentWrapCollection<QueryClause> queryClauses;

        public SearchQuery()
        {
        }

        /// <summary>
        /// Leaves the target ID and the clause list unset.
        /// </summary>
        public SearchQuery(PsoIdentifier basePsoId, Scope scope)
            : this(basePsoId, scope, null, null)
        {
        }

        public SearchQuery(PsoIdentifier basePsoId, Scope scope, string targetId, IList<QueryClause> queryClauses)
        {
            this.basePsoId = basePsoId;
            this.targetId = targetId;
            this.scope = scope;
            // The given list is copied item by item, so later changes to the caller's list do not
            // reach this query; a null list leaves the collection to be created on demand.
            if (queryClauses != null)
            {
                this.queryClauses = new OpenContentWrapCollection<QueryClause>(this);
                foreach (QueryClause queryClause in queryClauses)
                {
                    this.queryClauses.Add(queryClause);
                }
            }
        }

        [XmlElement(ElementName = "basePsoID")]
        public PsoIdentifier BasePsoId
        {
            get { return basePsoId; }
            set { basePsoId = value; }
        }

        [XmlAttribute("targetID")]
        public string TargetId
        {
            get { return targetId; }
            set { targetId = value; }
        }

        [XmlAttribute("scope")]
        [DefaultValue(Scope.None)]
        public Scope Scope
        {
            get { return scope; }
            set { scope = value; }
        }

        public ICollection<QueryClause> QueryClauses
        {
            get
            {
                // Never returns null: reading the property creates an empty collection, so Equals
                // on two queries without clauses compares two empty collections.
                if (queryClauses == null)
                {
                    queryClauses = new OpenContentWrapCollection<QueryClause>(this);
                }
                return queryClauses;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }

            SearchQuery cast = obj as SearchQuery;
            if (cast == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // Rejects the case where exactly one side has a base PSO; for example null against
            // null passes on to the later checks, while null against a set identifier returns
            // false here.
            if (basePsoId == null || cast.basePsoId == null)
            {
                if (basePsoId != null || cast.basePsoId != null)
                {
                    return false;
                }
            }

            CollectionEqualityComparer<QueryClause> cec = new CollectionEqualityComparer<QueryClause>();
            if (!cec.AreEquivalent(QueryClauses, cast.QueryClauses))
            {
                return false;
            }

            return (basePsoId == null || basePsoId.Equals(cast.basePsoId)) &&
                   System.StringComparer.Ordinal.Equals(targetId, cast.targetId) &&
                   scope == cast.scope;
        }

        public override int GetHashCode()
        {
            return unchecked(base.GetHashCode() ^
                (basePsoId == null ? 0 : basePsoId.GetHashCode()) ^
                (targetId == null ? 0 : System.StringComparer.Ordinal.GetHashCode(targetId)) ^
                scope.GetHashCode() ^
                224881864);
        }
    }
}
