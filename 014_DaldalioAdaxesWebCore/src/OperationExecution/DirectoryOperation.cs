/*
 * Provides two abstract bases for directory operations. One is bound to a single directory object.
 * The other is bound to typed parameters and a shared operation context. Both reject null inputs
 * at construction and leave ExecuteAsync to subclasses. Both implement PrepareResultForClient as a
 * non-virtual method with an empty body, so it leaves the result as it is.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    public abstract class DirectoryOperation : IDirectoryOperation
    {
        private readonly IDirectoryObject directoryObject;

        public abstract Task<OperationResult> ExecuteAsync();

        public void PrepareResultForClient(OperationResult result)
        {
        }

        /// <summary>
        /// Rejecting a null target here lets subclasses use DirectoryObject in ExecuteAsync without
        /// checking it.
        /// </summary>
        protected DirectoryOperation(IDirectoryObject directoryObject)
        {
            if (directoryObject == null)
                throw new ArgumentNullException("directoryObject");

            this.directoryObject = directoryObject;
        }

        protected IDirectoryObject DirectoryObject
        {
            get { return directoryObject; }
        }
    }

    public abstract class DirectoryOperationBase<TParams> : IDirectoryOperation
    {
        public abstract Task<OperationResult> ExecuteAsync();

        public void PrepareResultForClient(OperationResult result)
        {
        }

        protected TParams Params { get; }
        
        protected DirectoryOperationContext Context { get; }

        /// <summary>
        /// Both the parameters and the context must be non-null, so subclasses can read Params and
        /// Context without checks.
        /// </summary>
        protected DirectoryOperationBase(TParams @params, DirectoryOperationContext context)
        {
            ArgumentNullException.ThrowIfNull(@params, nameof(@params));
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            this.Params = @params;
            this.Context = context;
        }
    }
}
