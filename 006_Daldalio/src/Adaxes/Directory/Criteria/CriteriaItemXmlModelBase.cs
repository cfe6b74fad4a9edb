/*
 * Common base that lets each XML model hand back the criteria item it wraps.
 */
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Directory.Criteria
{
    public abstract class CriteriaItemXmlModelBase
    {
        public abstract CriteriaItem GetItem();
    }
}
