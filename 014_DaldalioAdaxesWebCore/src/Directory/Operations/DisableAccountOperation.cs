/*
 * Disables an account by changing the userAccountControl attribute, or re-enables it when
 * constructed with reverse set, then commits the change.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations
{
    public class DisableAccountOperation : DirectoryOperation
    {
        /// <summary>
        /// False when the single-argument constructor is used, so the default is to disable.
        /// </summary>
        private readonly bool reverse;

        public DisableAccountOperation(IDirectoryObject directoryObject)
            : this(directoryObject, false)
        {
        }

        public DisableAccountOperation(IDirectoryObject directoryObject, bool reverse)
            : base(directoryObject)
        {
            this.reverse = reverse;
        }

        public override Task<OperationResult> ExecuteAsync()
        {
            // In the directory's userAccountControl flags, the bit with value 2 is the
            // account-disabled flag.
            const int disabled = 2;
            var newValue = reverse ? 0 : disabled;
            // The new value is 0 when reversed and 2 otherwise. The same constant is passed again
            // as the third argument.
            var modification = new DirectoryPropertyModificationDto("userAccountControl", newValue, disabled);
            DirectoryObject.PutModifications(new List<DirectoryPropertyModificationDto> { modification });
            // The change is staged with PutModifications before SetInfoAsync is called, and
            // SetInfoAsync's task is returned as the operation result.
            return DirectoryObject.SetInfoAsync();
        }
    }
}
