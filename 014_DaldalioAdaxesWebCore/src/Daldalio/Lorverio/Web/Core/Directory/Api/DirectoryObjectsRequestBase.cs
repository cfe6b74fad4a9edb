using Daldalio.Lorverio.Models;

namespace Daldalio.Lorverio.Web.Core.Directory.Api
{
    public abstract class DirectoryObjectsRequestBase
    {
        /// <summary>
        /// Keys of the objects a multi-object request applies to.
        /// </summary>
        public DirectoryObjectKey[] DirectoryObjects { get; set; }
    }
}
