using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;

namespace Daldalio.Adaxes.Web.Configurator.Directory.Api
{
    /// <summary>
    /// Represents a request for retrieving a directory object GUID.
    /// </summary>
    public class GetObjectGuidRequest : DirectoryObjectRequestBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetObjectGuidRequest"/> class.
        /// </summary>
        /// <param name="directoryObject">The directory object.</param>
        public GetObjectGuidRequest(DirectoryObjectKey directoryObject) : base(directoryObject)
        {
        }
    }
}
