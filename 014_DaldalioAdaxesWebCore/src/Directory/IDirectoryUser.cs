using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.ChangePassword;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    /// <summary>
    /// A directory object that is a user. ChangePasswordAsync needs the current password, while
    /// SetPasswordAsync sets a password administratively without it. Call CanChangePassword, then
    /// ConfirmPassword, to learn whether a password may be set and whether this one is acceptable;
    /// ConfirmPassword throws on a violation. Approval queries return only request ids, filtered by
    /// the given state.
    /// </summary>
    public interface IDirectoryUser : IDirectoryObject
    {
        /// <summary>
        /// Does user can change (or set) user password.
        /// </summary>
        CanChangePasswordResult CanChangePassword();

        /// <summary>
        /// Confirms the password is valid to be set by the user. Throws in case of violation of the check for re-set password.
        /// </summary>
        ConfirmPasswordResult ConfirmPassword(string password);

        /// <summary>
        /// Changes the password of the user. Old password has to be provided.
        /// </summary>
        /// <param name="oldPassword">Current password of the user.</param>
        /// <param name="newPassword">New password of the user.</param>
        Task<OperationResult> ChangePasswordAsync(string oldPassword, string newPassword);
        
        /// <summary>
        /// Sets the password of the user (administratively).
        /// </summary>
        /// <param name="newPassword">New password to be set.</param>
        Task<OperationResult> SetPasswordAsync(string newPassword);
        
        /// <summary>
        /// Gets user advanced parameters usually available on the UI.
        /// </summary>
        UserAdvancedParameterSettings GetUserAdvancedParameters();

        /// <summary>
        /// Sets user advanced parameters.
        /// </summary>
        Task<OperationResult> SetUserAdvancedParametersAsync(UserAdvancedParameterSettings settings);

        /// <summary>
        /// Gets requests to approve and execute operations (if approver is in the approvers chain) for the specified state.
        /// </summary>
        Task<Guid[]> GetRequestsForApprovalAsync(ADM_APPROVALSTATE_ENUM requestState);

        /// <summary>
        /// Gets approvals executed by Approvers for the specified state.
        /// </summary>
        Task<Guid[]> GetApprovalsAsync(ADM_APPROVALSTATE_ENUM requestState);

        /// <summary>
        /// Gets Microsoft365 licenses to copy.
        /// </summary>
        Models.Directory.M365LicensesValueDto GetM365LicensesToCopy(IDirectoryObject destination);
    }
}
