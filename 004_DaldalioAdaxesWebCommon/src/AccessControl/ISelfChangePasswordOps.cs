using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Operations with Adaxes web service related to self password change
    /// </summary>
    public interface ISelfChangePasswordOps
    {
        /// <summary>
        /// Performs self change password operation
        /// </summary>
        Task<OperationResult> ChangePasswordAsync(SelfChangePasswordParameters parameters);
    }
}
