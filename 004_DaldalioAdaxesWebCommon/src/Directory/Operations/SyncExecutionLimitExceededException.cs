/*
 * Signals that an operation outran the synchronous time limit and carries the storage key for
 * polling its status. The key survives serialization because GetObjectData writes it under a fixed
 * name and the protected constructor reads it back.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System;
    using System.Runtime.Serialization;

    using JetBrains.Annotations;

    [Serializable]
    public class SyncExecutionLimitExceededException : Exception
    {
        private string ayncOperationExecutionId;
        /// <summary>
        /// Shared by GetObjectData and the serialization constructor; changing it stops previously
        /// serialized instances from being read back.
        /// </summary>
        private const string ayncOperationExecutionIdKey = "AyncOperationExecutionId";
        public SyncExecutionLimitExceededException(string ayncOperationExecutionId)
            : base()
        {
            this.ayncOperationExecutionId = ayncOperationExecutionId;
        }

        protected SyncExecutionLimitExceededException([NotNull] SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.ayncOperationExecutionId = info.GetString(ayncOperationExecutionIdKey);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new System.ArgumentNullException(nameof(info));

            base.GetObjectData(info, context);
            info.AddValue(ayncOperationExecutionIdKey, this.ayncOperationExecutionId);
        }

        public string AyncOperationExecutionId { get { return this.ayncOperationExecutionId; } }
    }
}
