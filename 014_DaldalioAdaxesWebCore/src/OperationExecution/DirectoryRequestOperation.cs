/*
 * Template for operations driven by a request DTO. ExecuteAsync first runs the subclass's
 * permission check, then loads the target object, attaches the request's operation reason to it,
 * and hands the object to the subclass's own ExecuteAsync overload. Objects are loaded through the
 * handler context's provider and read check, and a missing object surfaces as
 * ItemNotFoundException with a localised message.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    public abstract class DirectoryRequestOperation<TRequest> : IDirectoryOperation
        where TRequest : OperationRequest
    {
        protected DirectoryRequestOperation(TRequest request)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            this.Request = request;
        }

        /// <summary>
        /// Required and init-only, so it must be set when the operation is created; subclasses read
        /// it, outside callers cannot.
        /// </summary>
        public required IDirectoryObjectRequestHandlerContext Context { protected get; init; }

        protected TRequest Request { get; }

        public async Task<OperationResult> ExecuteAsync()
        {
            // The permission check runs before any directory read, so a disallowed operation fails
            // without touching the directory.
            EnsureOperationIsAllowed();

            IDirectoryObject operationObject = await this.GetOperationObjectAsync();
            this.SetOperationReason(operationObject);

            return await this.ExecuteAsync(operationObject);
        }

        /// <summary>
        /// Leaves results unchanged.
        /// </summary>
        public void PrepareResultForClient(OperationResult result)
        {
        }

        protected abstract void EnsureOperationIsAllowed();

        protected abstract Task<OperationResult> ExecuteAsync(IDirectoryObject obj);

        /// <summary>
        /// The default handles only requests implementing IDirectoryObjectOperationRequest; any
        /// other request type throws NotSupportedException unless a subclass overrides this.
        /// </summary>
        protected virtual Task<IDirectoryObject> GetOperationObjectAsync()
        {
            if (this.Request is IDirectoryObjectOperationRequest request)
            {
                return this.GetDirectoryObjectAsync(request.GetOperationObject());
            }

            throw new NotSupportedException();
        }

        protected Task<IDirectoryObject> GetDirectoryObjectAsync(DirectoryObjectKey objectKey)
        {
            return this.GetDirectoryObjectAsync<IDirectoryObject>(objectKey);
        }

        protected async Task<T> GetDirectoryObjectAsync<T>(DirectoryObjectKey objectKey)
            where T : IDirectoryObject
        {
            if (objectKey == null)
            {
                throw new ArgumentNullException("objectKey");
            }

            try
            {
                var obj = await this.Context.DirectoryObjectProvider.GetObjectAsync<T>(objectKey);
                // The read check runs on the fetched object, so an existing but unreadable object
                // fails here instead of being returned.
                this.Context.ThrowIfCanNotBeRead(obj);

                return obj;
            }
            catch (DirectoryObjectNotFoundException e)
            {
                // The new exception carries the not-found exception's inner exception, not the
                // not-found exception itself.
                throw new ItemNotFoundException(
                    this.Context.Resources.GetString("Directory.ErrorObjectDoesNotExist"),
                    e.InnerException);
            }
        }

        private void SetOperationReason(IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj, nameof(obj));

            // Without a reason in the request, the object is left untouched.
            if (this.Request.OperationReason == null)
            {
                return;
            }

            OperationReasonInfo reasonInfo = OperationReasonInfo.FromDto(this.Request.OperationReason);
            obj.SetNextOperationReason(reasonInfo);
        }

        /// <summary>
        /// Helper for subclass permission checks: throws ActionNotAllowedException when the
        /// configuration restrictor reports the action as not allowed.
        /// </summary>
        protected static void EnsureOperationIsAllowed(IConfigurationRestrictorOperation operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            if (!operation.IsAllowed)
            {
                throw new ActionNotAllowedException();
            }
        }
    }
}
