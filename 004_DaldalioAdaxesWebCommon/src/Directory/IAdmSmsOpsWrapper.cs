/*
 * Declares asynchronous SMS sending, either to a given mobile number or through the overload that
 * takes none, plus a check for configured settings, a mobile number validation error and the
 * maximum message length.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmSmsOpsWrapper
    {
        string MobileNumberPropertyName { get; }

        Task<OperationResult> SendSmsAsync(string smsText);

        Task<OperationResult> SendSmsAsync(string mobileNumber, string smsText);

        bool IsSmsSettingsConfigured();
        string GetMobileNumberValidationError();
        int GetMessageMaxLength();
    }
}
