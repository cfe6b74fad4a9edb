/*
 * Extends the top-level object wrapper with user-specific actions. These cover listing and
 * counting approval requests by state, changing or setting the password, and reading or writing
 * advanced parameters and per-UI application settings.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Common.UISettings;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmUserWrapper : IAdmTopWrapper
    {
        /// <summary>
        /// Each list method has a count counterpart that takes the same state filter and returns an
        /// int instead of a Guid array.
        /// </summary>
        Task<Guid[]> GetRequestsForApprovalAsync(ADM_APPROVALSTATE_ENUM requestState);

        Task<Guid[]> GetApprovalsAsync(ADM_APPROVALSTATE_ENUM requestState);

        Task<int> GetRequestsForApprovalCountAsync(ADM_APPROVALSTATE_ENUM requestState);

        Task<int> GetApprovalsCountAsync(ADM_APPROVALSTATE_ENUM requestState);

        /// <summary>
        /// ChangePasswordAsync takes the old password as well as the new one, while
        /// SetPasswordAsync takes only the new one.
        /// </summary>
        Task<OperationResult> ChangePasswordAsync(string oldPassword, string newPassword);

        Task<OperationResult> SetPasswordAsync(string newPassword);

        UserAdvancedParametersModel GetUserAdvancedParameters();

        Task<OperationResult> SetUserAdvancedParametersAsync(UserAdvancedParametersModel userAdvancedParametersModel);

        /// <summary>
        /// Despite the Async suffix, this method and SetUserAppSettingsAsync return their values
        /// directly rather than as a Task, so they cannot be awaited.
        /// </summary>
        AuthenticatedUserAppSettings GetUserAppSettingsAsync(string webUIName);

        OperationResult SetUserAppSettingsAsync(AuthenticatedUserAppSettings userAppSettings, string webUIName);

        Task<AccountInfo> GetAccountInfo();
    }
}
