/*
 * Lets a request name the single directory object its operation targets.
 */
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public interface IDirectoryObjectOperationRequest
    {
        DirectoryObjectKey GetOperationObject();
    }
}
