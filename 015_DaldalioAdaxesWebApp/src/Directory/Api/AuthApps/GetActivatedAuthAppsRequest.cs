using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps
{
    /// <summary>
    /// A request for used <see cref="AuthApplication">auth apps</see>.
    /// </summary>
    public class GetActivatedAuthAppsRequest : DirectoryObjectsRequestBase, IRequest<AuthApplication[]>
    {
    }
} // end of namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps
