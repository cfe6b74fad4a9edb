/*
 * Base for operator clauses such as and, or and not, which carry no state beyond QueryClause.
 */
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Messages.Search
{
    public abstract class LogicalOperator : QueryClause
    {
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

            // Requires the exact same runtime type, so an and operator never equals an or
            // operator, even when their base state is identical.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
