using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps
{
    /// <summary>
    /// Request to get Authenticator App (TOTP) activations for Active Directory object.
    /// </summary>
    public class GetAuthAppsActivationsRequest : DirectoryObjectRequestBase, IRequest<AuthAppActivationDto[]>
    {
        /// <summary>
        /// Gets or sets a value indicating whether to return activations of apps which is used by an account
        /// (accout is required, AD Forest AuthAppSid is required for OATH app, Azure AppId is required for AAD app).
        /// </summary>
        /// <value>
        /// A value indicating whether to filter activations by used application.
        /// </value>
        public bool UsedOnly { get; set; }
    }
}
