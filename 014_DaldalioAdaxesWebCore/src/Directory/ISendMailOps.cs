using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// Provides operations to send mail.
    /// </summary>
    public interface ISendMailOps
    {
        /// <summary>
        /// Sends a mail to the user.
        /// </summary>
        Task<OperationResult> SendMailAsync(string subject, string body, bool bodyAsHtml);
    }
}
