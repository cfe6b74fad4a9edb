/*
 * Time-based one-time password enrollment operations for one user: secret-key generation,
 * verification, enrolling and disenrolling authenticator applications. PreCheckSecretKey checks a
 * code against a secret key that is not yet enrolled. VerifyOneTimePassword checks a code for an
 * application that is already enrolled.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System;
using System.Threading.Tasks;



namespace Daldalio.Adaxes.Web.App.Directory
{
    public interface ITotpEnrollmentOps
    {
        IAdmTotpSecretKeyInfo GenerateSecretKey();

        ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetApplicationsUserEnrolledIn();

        DateTime GetActivationTime(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg);

        bool VerifyOneTimePassword(ADM_TOTPENROLLMENTAPPLICATION_ENUM application, string oneTimePassword);

        bool PreCheckSecretKey(string secretKey, string oneTimePassword);

        Task<OperationResult> EnrollTotp(ADM_TOTPENROLLMENTAPPLICATION_ENUM application, string secretKey, string oneTimePassword);

        Task<OperationResult> DisenrollTotp(ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applications);
    }
}
