/*
 * Base for requests that carry several directory object keys.
 */
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public abstract class DirectoryObjectsRequestBase
    {
        public DirectoryObjectKey[] DirectoryObjects { get; set; }
    }
}
