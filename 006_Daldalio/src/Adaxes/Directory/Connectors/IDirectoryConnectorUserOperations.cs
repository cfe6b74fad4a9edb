/*
 * User-level operations of a directory connector, each taking the target object's ADSI path and
 * the operation context. Password, Lync and M365 work is reached through three sub-operation
 * properties, while the remaining methods cover the home directory lifecycle (create, move, share,
 * archive, delete), inactivity, domain-join delegation and auth ticket checks.
 */
using System;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors;

internal interface IDirectoryConnectorUserOperations
{
	IDirectoryConnectorPasswordOperations PasswordOperations { get; }

	IDirectoryConnectorLyncOperations LyncOperations { get; }

	IDirectoryConnectorM365Operations M365Operations { get; }

	/// <summary>
	/// Permissions, inheritance from the parent folder and whether the user becomes owner are all
	/// chosen per call.
	/// </summary>
	void CreateHomeDirectory(AdsPath objectPath, string directoryPath, string driveLetter, ADM_USERACCESSPERMISSION_ENUM permissionsForAccess, bool inheritPermissionsFromParent, bool setUserAsOwnerArg, DirectoryConnectorOperationContext context);

	void MoveHomeDirectory(AdsPath objectPath, string destinationFolderPath, string nameOfShare, DirectoryConnectorOperationContext context);

	void DeleteHomeDirectory(AdsPath objectPath, ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM homeDirectoryDeleteCondition, DirectoryConnectorOperationContext context);

	void ShareHomeDirectory(AdsPath objectPath, string nameOfShare, string shareComment, int concurrentConnectionsLimit,
		ADM_USERACCESSPERMISSION_ENUM permissionsForEveryone, ADM_USERACCESSPERMISSION_ENUM permissionsForUser, DirectoryConnectorOperationContext context);

	void DeleteShare(AdsPath objectPath, DirectoryConnectorOperationContext context);

	void ArchiveHomeDirectory(AdsPath objectPath, string archiveFilePathArg, int compressionLevelArg, DirectoryConnectorOperationContext context);

	/// <summary>
	/// Returns a TimeSpan rather than a timestamp, giving a duration of inactivity.
	/// </summary>
	TimeSpan GetApproximateInactiveAccountDuration(AdsPath objectPath, DirectoryConnectorOperationContext context);

	void SetUserOrGroupThatCanJoinComputerToDomain(AdsPath objectPath, Sid sid, DirectoryConnectorOperationContext context);

	/// <summary>
	/// The result is nullable, so callers must handle a null reason.
	/// </summary>
	AuthTicketRevokeReason? GetAuthTicketRevokeReason(AdsPath objectPath, AuthenticationTicketInfo ticket, DirectoryConnectorOperationContext context);
}
