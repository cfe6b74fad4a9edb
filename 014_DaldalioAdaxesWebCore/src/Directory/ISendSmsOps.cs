using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// Provides operations to send SMS.
    /// </summary>
    public interface ISendSmsOps
    {
        /// <summary>
        /// Gets the name of a mobile number directory property.
        /// </summary>
        string MobileNumberPropertyName { get; }

        /// <summary>
        /// Sends an SMS to the user mobile number.
        /// </summary>
        Task<OperationResult> SendSmsAsync(string smsText);

        /// <summary>
        /// Sends an SMS to the specified mobile number.
        /// </summary>
        Task<OperationResult> SendSmsAsync(string mobileNumber, string smsText);

        /// <summary>
        /// Gets a value indicating whether the SMS service is correctly configured on the server (SMTP host and send-from address have been specified).
        /// </summary>
        bool IsSmsSettingsConfigured();

        /// <summary>
        /// Gets an error message if the user mobile number if invalid, else returns null.
        /// </summary>
        string GetMobileNumberValidationError();

        /// <summary>
        /// Gets the maximum length of the message to be sent. Provider-specific.
        /// </summary>
        int GetMessageMaxLength();
    }
}
