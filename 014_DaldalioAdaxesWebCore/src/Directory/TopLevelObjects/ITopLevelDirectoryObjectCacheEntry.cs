/*
 * Holds a list of top-level objects and returns objects for a given list of allowed domains.
 */
using System.Collections.Generic;


namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects
{
    public interface ITopLevelDirectoryObjectCacheEntry
    {
        void SetObjects(IList<TopLevelDirectoryObject> objects);
        IList<TopLevelDirectoryObject> GetObjects(IList<string> allowedDomains);
    }
}
