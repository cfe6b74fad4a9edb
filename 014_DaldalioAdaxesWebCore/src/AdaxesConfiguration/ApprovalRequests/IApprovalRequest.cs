/*
 * Contracts for a single approval request and its approver settings. IApprovalRequest extends a
 * directory object with asynchronous reads of request info and approver GUIDs, approver and
 * initiator checks for a directory user, and approve, deny and cancel calls that each take a
 * reason. It also covers notifying approvers and reading or changing property values of the action
 * awaiting approval. IApprovalRequestApprovers holds four boolean approver categories and an
 * explicit approver list.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
	public interface IApprovalRequest : IDirectoryObject
	{
		Task<ApprovalRequestInfo> GetApprovalRequestInfoAsync();

		Task<bool> IsApproverAsync(IDirectoryUser user);

		bool IsInitiator(IDirectoryUser user);

		Task<Guid[]> GetApproverGuidsAsync();

		void Approve(string reason);

		void Deny(string reason);

		void Cancel(string reason);

		void NotifyApprovers();

		/// <summary>
		/// Takes a property name and an optional mask, and returns whether that property of the
		/// pending action may be modified.
		/// </summary>
		bool CanModifyActionToApprove(string propertyName, int? mask);

		/// <summary>
		/// Applies one property modification, described as an operation item, to the action
		/// awaiting approval.
		/// </summary>
		void ModifyActionToApprove(OperationItemDataDto propertyModification);

		/// <summary>
		/// Returns the values the pending action holds for the named property, as an untyped array.
		/// </summary>
		object[] GetActionToApprovePropertyValues(string propertyName);

		IApprovalRequestApprovers GetApprovers();

		void SetApprovers(IApprovalRequestApprovers approvers);
	}

	/// <summary>
	/// Approver selection: the four flags turn whole categories on or off, and the explicit list is
	/// handled separately through the two methods.
	/// </summary>
	public interface IApprovalRequestApprovers
	{
		bool ManagerOfInitiator { get; set; }
		bool OwnersOfInitiatorOU { get; set; }
		bool OwnersOrManagerOfObject { get; set; }
		bool OwnersOfObjectOU { get; set; }

		DirectoryObjectDto[] GetExplicitApprovers(CreateDirectoryObjectDtoParameters createParams);

		/// <summary>
		/// Applies add and remove changes to the explicit approvers and returns a second
		/// modification set through the out parameter.
		/// </summary>
		void SetExplicitApprovers(
			CollectionModificationsDto<DirectoryObjectKey> modifications,
			out CollectionModificationsDto<DirectoryObjectKey> undoModifications);
	}
}
