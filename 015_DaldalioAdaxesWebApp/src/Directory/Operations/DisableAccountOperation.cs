/*
 * Disables a user account, or re-enables it when reverse is true, by writing one
 * userAccountControl modification and committing it with SetInfoAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class DisableAccountOperation : DirectoryOperation
{
	private readonly bool reverse;

	public DisableAccountOperation(IDirectoryObject directoryObject) : this(directoryObject, false)
	{
	}

	public DisableAccountOperation(IDirectoryObject directoryObject, bool reverse) : base(directoryObject)
	{
		this.reverse = reverse;
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		const int DisableAccountFlag = 0x2;
		// Only the DisableAccountFlag bit is passed as the mask, so other flags are kept. With
		// reverse, 0 is written to clear that bit; otherwise 0x2 sets it.
		int newUserAccountControl = reverse ? 0 : DisableAccountFlag;

		var directoryPropertyModificationDto = new DirectoryPropertyModificationDto(DirectoryPropertyNames.UserAccountControl,
			newUserAccountControl, DisableAccountFlag);

		var modifications = new List<DirectoryPropertyModificationDto>(1) { directoryPropertyModificationDto };
		DirectoryObject.PutModifications(modifications);

		return DirectoryObject.SetInfoAsync();
	}
}
