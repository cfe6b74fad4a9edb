/*
 * Returns the cached attribute friendly-name data as a single AttributeFriendlyNameCacheItem.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IAttributeFriendlyNameCache
    {
        AttributeFriendlyNameCacheItem GetItem();
    }
}
