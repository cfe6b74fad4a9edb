/*
 * Removes one directory object from a group as a directory operation. The constructor rejects a
 * null member. The base class rejects a null target.
 */
using Daldalio.Adaxes.Web.Core.Common;
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations
{
    public class RemoveMemberOperation : DirectoryOperation
    {
        private readonly IDirectoryObject member;

        public RemoveMemberOperation(IDirectoryObject directoryObject, IDirectoryObject member)
            : base(directoryObject)
        {
            if(member == null)
                throw new ArgumentNullException("member");
            this.member = member;
        }

        public override Task<OperationResult> ExecuteAsync()
        {
            // As gets a group view of the target. It receives the not-a-group error template, so
            // the operation stops here before any membership change if the target is not a group.
            var group = DirectoryObject.As<IDirectoryGroup>(Strings.ErrorSpecificDirectoryObjectIsNotGroupTemplate);
            // The task from RemoveMemberAsync is returned directly, so its result is the
            // operation's result.
            return group.RemoveMemberAsync(this.member);
        }
    }
}
