using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Represents common operation interface execution exception.
    /// </summary>
    [Serializable]
    public class OperationExecutionException : DirectoryComException
    {
        private const string nameActualObjectDN = "actualObjectDN";
        private const string nameOperationInfo = "operationInfo";

        private readonly string actualObjectDN;
        private readonly IAdmOperationInfo2 operationInfo;

        /// <summary>
        /// Creates an instance based on given exception instance and additional information.
        /// The exception's message, error code and inner exception are taken over.
        /// </summary>
        /// <param name="exception">An exception that is the cause of current exception.</param>
        /// <param name="actualObjectDN">DN of the object that execution failure orgginated, with rename on add taken into account.</param>
        /// <param name="operationInfo">The called operation interface that is passed to operation handlers
        /// and contains info about operation being executed.</param>
        public OperationExecutionException(Exception exception, String actualObjectDN, IAdmOperationInfo2 operationInfo)
            : base(exception.Message, exception.HResult, exception.InnerException)
        {
            this.actualObjectDN = actualObjectDN;
            this.operationInfo = operationInfo;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationExecutionException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected OperationExecutionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.actualObjectDN = info.GetString(nameActualObjectDN);
            // Both keys are always written by GetObjectData, so a missing key here throws instead
            // of defaulting.
            this.operationInfo = (IAdmOperationInfo2)info.GetValue(nameOperationInfo, typeof(IAdmOperationInfo2));
        }

        /// <summary>
        /// Used by Clone to rebuild the exception from its parts without a source exception.
        /// </summary>
        private OperationExecutionException(string message, int errorCode, Exception innerException, string actualObjectDN, IAdmOperationInfo2 operationInfo)
            : base(message, errorCode, innerException)
        {
            this.actualObjectDN = actualObjectDN;
            this.operationInfo = operationInfo;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            ExceptionHelper.ThrowIfNull(info, "info");

            base.GetObjectData(info, context);
            info.AddValue(nameActualObjectDN, actualObjectDN);
            // The operation info is stored as an object, so it must itself be serializable or this
            // call fails.
            info.AddValue(nameOperationInfo, operationInfo);
        }

        public override Exception Clone(Exception innerException)
        {
            // HResult is passed on as is, so the clone keeps the original code rather than a fixed
            // one.
            return new OperationExecutionException(Message, HResult, innerException, actualObjectDN, operationInfo);
        }

        /// <summary>
        /// DN of the object that execution failure orgginated, with rename on add taken into account.
        /// </summary>
        public string ActualObjectDN
        {
            get { return this.actualObjectDN; }
        }

        /// <summary>
        /// The called operation interface that is passed to operation handlers
        /// and contains info about operation being executed.
        /// </summary>
        public IAdmOperationInfo2 OperationInfo
        {
            get { return this.operationInfo; }
        }
    }
}
