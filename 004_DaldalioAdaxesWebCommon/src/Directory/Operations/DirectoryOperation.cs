/*
 * Abstract base for operations on a single directory object. It requires a non-null wrapped object
 * at construction and leaves ExecuteAsync to subclasses, which reach the object through
 * DirectoryObject.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System;
    using System.Threading.Tasks;

    using Daldalio.Adaxes.Web.Common.Core;
    using Daldalio.Adaxes.Web.Core.OperationExecution;

    public abstract class DirectoryOperation : IDirectoryOperation
    {
        private IAdmTopWrapper directoryObject;

        protected DirectoryOperation(IAdmTopWrapper directoryObject)
        {
            if (directoryObject == null) throw new ArgumentNullException(nameof(directoryObject));

            this.directoryObject = directoryObject;
        }

        protected IAdmTopWrapper DirectoryObject { get { return this.directoryObject; } }

        public abstract Task<OperationResult> ExecuteAsync();
    }
}
