/*
 * Removes one member from the group represented by the wrapped directory object. The object is
 * viewed as an IDirectoryGroup, with the ErrorSpecificDirectoryObjectIsNotGroupTemplate string
 * passed to As, and RemoveMemberAsync's result is returned unchanged. A null member is rejected at
 * construction.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class RemoveMemberOperation : DirectoryOperation
{
	private readonly IDirectoryObject member;

	public RemoveMemberOperation(IDirectoryObject directoryObject, IDirectoryObject member) : base(directoryObject)
	{
		this.member = member ?? throw new ArgumentNullException(nameof(member));
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		return DirectoryObject.As<Daldalio.Adaxes.Web.Core.Directory.IDirectoryGroup>(Strings.ErrorSpecificDirectoryObjectIsNotGroupTemplate)
			.RemoveMemberAsync(member);
	}
}
