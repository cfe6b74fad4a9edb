using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using MediatR;

namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps
{
    /// <summary>
    /// Request to pre-check authenticator app's secret key ant verification code before activating authenticator app.
    /// </summary>
    public class PreCheckAuthAppActivationCodeRequest : DirectoryObjectRequestBase, IRequest<bool>
    {
        /// <summary>
        /// Gets or sets secret key of authenticator app.
        /// </summary>
        /// <value>
        /// Secret key of authenticator app.
        /// </value>
        public string? SecretKey { get; set; }

        /// <summary>
        /// Gets or sets verification code of authenticator app.
        /// </summary>
        /// <value>
        /// Verification code of authenticator app.
        /// </value>
        public string? VerificationCode { get; set; }
    }
}
