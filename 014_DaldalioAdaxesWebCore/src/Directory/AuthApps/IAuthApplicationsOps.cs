/*
 * Declares authenticator app setup: generate activation parameters, pre-check a secret key against
 * a one-time password, activate or deactivate apps asynchronously, and list activated apps.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory.AuthApps
{
    public interface IAuthApplicationsOps
    {
        AuthAppActivationParamsDto GenerateActivationParams();

        AuthAppActivationDto[] GetActivatedApps();

        bool VerifyOneTimePassword(AuthApplication application, string oneTimePassword);

        /// <summary>
        /// Unlike VerifyOneTimePassword, this takes the secret key itself instead of an
        /// AuthApplication.
        /// </summary>
        bool PreCheckSecretKey(string secretKey, string oneTimePassword);

        Task<OperationResult> ActivateApplication(AuthApplication application, string secretKey, string oneTimePassword);

        Task<OperationResult> DeactivateApps(AuthApplication[] applications);
    }
}
