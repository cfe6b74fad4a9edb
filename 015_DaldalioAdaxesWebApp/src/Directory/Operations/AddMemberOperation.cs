/*
 * Adds one directory object to a group as a deferred operation. The constructor stores the target
 * and the member, rejecting a null member. ExecuteAsync views the target as a group and returns
 * that group's add-member result unchanged.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Infrastructure.Resources;

namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	public class AddMemberOperation : DirectoryOperation
	{
		private readonly IDirectoryObject member;

		public AddMemberOperation(IDirectoryObject directoryObject, IDirectoryObject member) :
			base(directoryObject)
		{
			if (member == null)
				throw new ArgumentNullException(nameof(member));

			this.member = member;
		}

		public override Task<OperationResult> ExecuteAsync()
		{
			var group = DirectoryObject.As<IDirectoryGroup>(Strings.ErrorSpecificDirectoryObjectIsNotGroupTemplate);
			return group.AddMemberAsync(member);
		}
	}
}
