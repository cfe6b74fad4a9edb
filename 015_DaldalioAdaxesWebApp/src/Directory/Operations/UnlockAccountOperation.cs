/*
 * Unlocks an account by staging a single lockoutTime modification set to a zero timestamp and
 * committing it with SetInfoAsync, whose OperationResult is returned. ResetPasswordOperation
 * stages the same change when its unlockAccount flag is set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class UnlockAccountOperation : DirectoryOperation
{
	public UnlockAccountOperation(IDirectoryObject directoryObject) : base(directoryObject)
	{
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		var directoryPropertyModificationDto = new DirectoryPropertyModificationDto(DirectoryPropertyNames.LockoutTime,
			DirectoryValueType.InterSubsettimestamp, new object[] { new TimestampDto(TimestampKind.Zero) });
		var modifications = new List<DirectoryPropertyModificationDto>();
		modifications.Add(directoryPropertyModificationDto);
		DirectoryObject.PutModifications(modifications);
		return DirectoryObject.SetInfoAsync();
	}
}
