/*
 * Abstract base of every search scope. By default MayIncludeObjectsInTombstone is false, and JSON
 * serialization skips that property.
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    public abstract class DirectorySearchScope
    {
        [JsonIgnore]
        public virtual bool MayIncludeObjectsInTombstone
        {
            get { return false; }
        }
    }
}
