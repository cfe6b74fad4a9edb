using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	///   Represents a user object (with Adaxes extensions).
	/// </summary>
	[ComVisible( true ) ]
	[CLSCompliant( false ) ]
	[Guid( "05800444-CB86-4249-BE7D-A04A7A648ECF" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmUser : IADsUser
	{
		/// <summary>
		/// Gets the favorites of the object.
		/// </summary>
		/// <value>Object's favorites.</value>
		IAdmFavorites Favorites
		{
			// Read-only: callers change favorites through the returned IAdmFavorites object, not
			// by replacing it.
			get;
		}

		/// <summary>
		///   Gets the action log interface used for access to action log for the current object (user).
		/// </summary>
		/// <returns>The action log interface.</returns>
		IAdmActionLog GetActionLog();

		/// <summary>
		///   Retrieves requests for approval.
		/// </summary>
		/// <param name="requestState">One of the <see cref="ADM_APPROVALSTATE_ENUM"/> values representing request state which is used to filter the list of requests.</param>
		/// <returns>The dispatch interface of the <see cref="IAdmCollection"/> interface.</returns>
		object GetRequestsForApproval([In] ADM_APPROVALSTATE_ENUM requestState);

		/// <summary>
		///   Retrieves approvals.
		/// </summary>
		/// <param name="requestState">One of the <see cref="ADM_APPROVALSTATE_ENUM"/> values representing request state which is used to filter the list of approvals.</param>
		/// <returns>The dispatch interface of the <see cref="IAdmCollection"/> interface.</returns>
		object GetApprovals([In] ADM_APPROVALSTATE_ENUM requestState);

		/// <summary>
		///   Creates home directory.
		/// </summary>
		/// <param name="directoryPath">Directory path.</param>
		/// <param name="driveLetter">Drive letter.</param>
		/// <param name="permissionsForAccess">Permissions for access.</param>
		/// <param name="inheritPermissionsFromParent">Inherit permissions from parent folder.</param>
		/// <param name="setUserAsOwnerArg">Set user as folder owner.</param>
		void CreateHomeDirectory([In] string directoryPath, [In] string driveLetter, [In] ADM_USERACCESSPERMISSION_ENUM permissionsForAccess, [In] bool inheritPermissionsFromParent, [In] bool setUserAsOwnerArg);

		/// <summary>
		///   Moves home directory.
		/// </summary>
		/// <param name="destinationFolderPath">Destination directory.</param>
		/// <param name="nameOfShare">The name of share. If empty string or null is provided then share kept as is.</param>
		void MoveHomeDirectory([In] string destinationFolderPath, [In] string nameOfShare);

		/// <summary>
		///   Deletes home directory.
		/// </summary>
		/// <param name="homeDirectoryDeleteCondition">Delete condition.</param>
		void DeleteHomeDirectory([In] ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition);

		/// <summary>
		///   Shares the home directory.
		/// </summary>
		/// <param name="nameOfShare">The name of share.</param>
		/// <param name="shareComment">Comment for the share.</param>
		/// <param name="concurrentConnectionsLimit">The number of connections, which can be simultaneously established with the share.</param>
		/// <param name="permissionsForEveryone">Permissions for "Everyone" group.</param>
		/// <param name="permissionsForUser">Permissions for users.</param>
		void ShareHomeDirectory([In] string nameOfShare, [In] string shareComment, [In] int concurrentConnectionsLimit, [In] ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone, [In] ADM_USERACCESSPERMISSION_ENUM permissionsForUser);

		/// <summary>
		///   Deletes user's home directory share.
		/// </summary>
		void DeleteShare();
	}
}
