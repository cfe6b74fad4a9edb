using System;

namespace Daldalio.Adaxes.Adsi.PostponedOperations
{
    /// <summary>
    /// Represents an item of <see cref="PostponedOperationQueue"/>.
    /// </summary>
    internal class PostponedOperationQueueItem
    {
        private readonly Guid itemId;
        private readonly Guid admObjectId;
        /// <summary>
        /// Volatile because the lazily bound object may be read and set from pool threads.
        /// </summary>
        private volatile IAdmObject admObject;
        private readonly DateTime whenToExecute;
        private readonly DateTime? notAfter;
        private readonly IPostponedOperation operation;

        public PostponedOperationQueueItem(Guid itemId, Guid admObjectId, DateTime whenToExecute, DateTime? notAfter, IPostponedOperation operation)
        {
            this.itemId = itemId;
            this.admObjectId = admObjectId;
            this.whenToExecute = whenToExecute;
            this.notAfter = notAfter;
            this.operation = operation;
        }

        /// <summary>
        /// The object ID is taken from the given object, which must not be null.
        /// </summary>
        public PostponedOperationQueueItem(Guid itemId, IAdmObject admObject, DateTime whenToExecute, DateTime? notAfter, IPostponedOperation operation)
        {
            this.itemId = itemId;
            this.admObject = admObject;
            this.admObjectId = admObject.ObjectInfo.ObjectGuid;
            this.whenToExecute = whenToExecute;
            this.notAfter = notAfter;
            this.operation = operation;
        }

        /// <summary>
        /// Gets the item ID.
        /// </summary>
        public Guid ItemId
        {
            get { return itemId; }
        }

        /// <summary>
        /// Gets the object ID.
        /// </summary>
        public Guid AdmObjectId
        {
            get { return admObjectId; }
        }

        /// <summary>
        /// Gets the time the operation is to be executed at.
        /// </summary>
        public DateTime WhenToExecute
        {
            get { return whenToExecute; }
        }
        
        /// <summary>
        /// Gets the time after which the postponed operation is no more valid
        /// </summary>
        public DateTime? NotAfter
        {
            get { return notAfter; }
        }

        /// <summary>
        /// Gets the operation itself.
        /// </summary>
        public IPostponedOperation Operation
        {
            get { return operation; }
        }

        /// <summary>
        /// Gets a clone of the admin object.
        /// </summary>
        /// <returns>
        /// A clone of the admin object.
        /// </returns>
        public IAdmObject GetAdmObject()
        {
            // Binding by GUID happens at most once per item unless two threads race here; each
            // caller then gets its own clone so shared state is not changed.
            if (admObject is null)
            {
                admObject = AdmObjectBinder.BindToObject(admObjectId);
            }

            return (IAdmObject)((ICloneable)admObject).Clone();
        }
    }
}
