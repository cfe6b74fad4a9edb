using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps
{
    /// <summary>
    /// Sent on deactivation of the <see cref="AuthApplication"/>s.
    /// </summary>
    public class DeactivateAuthApplicationsRequest
        : DirectoryObjectRequestBase, IRequest<OperationResult>
    {
        /// <summary>
        /// Gets or sets a collection of <see cref="AuthApplication"/> instances to be deactivated.
        /// </summary>
        /// <value>The <see cref="AuthApplication"/> instances.</value>
        public AuthApplication[] Apps { get; set; }
    }
}
