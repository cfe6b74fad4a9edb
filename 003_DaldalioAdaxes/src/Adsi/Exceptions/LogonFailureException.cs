using System;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// The exception raised when directory logon failure occurred.
    /// </summary>
    [Serializable]
    public class LogonFailureException : DirectoryComException
    {
        private readonly LogonFailureReason reason;
        private readonly object additionalInfo;

        /// <summary>
        /// These keys must match between GetObjectData and the deserializing constructor.
        /// </summary>
        private const String sKeyReason = "reason";
        private const String sKeyAdditionalInfoType = "additionalInfoType";
        private const String sKeyAdditionalInfo = "additionalInfo";

        /// <summary>
        /// Constructors without a reason take the generic bad-credentials Win32 code 1326, and the
        /// reason field is left at its default.
        /// </summary>
        public LogonFailureException()
            : base(AdsiStrings.ErrorLogonFailure, ComHresult.FromWin32(1326))
        {
        }

        public LogonFailureException(string message)
            : base(message, ComHresult.FromWin32(1326))
        {
        }

        public LogonFailureException(string message, Exception inner)
            : base(message, ComHresult.FromWin32(1326), inner)
        {
        }

        /// <summary>
        /// A null message here leads the base constructor to take the system text for the code
        /// derived from the reason.
        /// </summary>
        public LogonFailureException(LogonFailureReason reason, string message, Exception inner)
            : this(reason, null, message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class with a specified reason, additional information object,
        /// error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="reason">The reason of logon failure.</param>
        /// <param name="additionalInfo">Additional information object.</param>
        /// <param name="message">The message describing error.</param>
        /// <param name="inner">The exception that is the cause of the current exception or a <c>null</c> if no cause exists.</param>
        public LogonFailureException(LogonFailureReason reason, object additionalInfo, string message, Exception inner)
            : base(message, GetErrorCode(reason), inner)
        {
            this.reason = reason;
            this.additionalInfo = additionalInfo;
        }

        /// <summary>
        /// Initializes a new instance of the class with a specified reason.
        /// </summary>
        /// <param name="reason">The reason of logon failure.</param>
        public LogonFailureException(LogonFailureReason reason)
            : this(reason, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the class with a specified reason and additional information object.
        /// </summary>
        /// <param name="reason">The reason of logon failure.</param>
        /// <param name="additionalInfo">Additional information object.</param>
        public LogonFailureException(LogonFailureReason reason, object additionalInfo)
            : base(GetMessage(reason), GetErrorCode(reason))
        {
            this.reason = reason;
            this.additionalInfo = additionalInfo;
        }

        /// <summary>
        /// Initializes a new instance of the class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        protected LogonFailureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // A situation when the received information is absent either in message or in exception instance is possible.
            // For example, a service might not be updated with the fix that implements enlisted reasons serialization and
            // reason equal to none of the possible values will be serialized. In this case we just throw an exception whose
            // reason is unknown.
            try
            {
                this.reason = (LogonFailureReason) info.GetInt32(sKeyReason);
            }
            catch (SerializationException)
            {
                this.reason = LogonFailureReason.Unknown;
            }
            // If no additional information is contained in serialized data or this information was serialized in a wrong
            // manner it doesn't matter much so the exception instance will be created anyway.
            try
            {
                // The runtime type is stored next to the value so GetValue can rebuild the
                // concrete object; when it was never written, both lookups throw and the info
                // becomes null.
                Type additionalInfoType = (Type) info.GetValue(sKeyAdditionalInfoType, typeof(Type));
                this.additionalInfo = info.GetValue(sKeyAdditionalInfo, additionalInfoType);
            }
            catch (SerializationException)
            {
                this.additionalInfo = null;
            }
        }

        public override Exception Clone(Exception innerException)
        {
            // Reason and additional info are passed along so the clone keeps the same HResult and
            // data.
            return new LogonFailureException(Reason, AdditionalInfo, Message, innerException);
        }

        public LogonFailureReason Reason
        {
            get { return reason; }
        }

        public object AdditionalInfo
        {
            get { return additionalInfo; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);
            info.AddValue(sKeyReason, (Int32) this.Reason);
            // The additional info is written only when it is present, so the constructor's catch
            // handles an absent key.
            if (additionalInfo != null)
            {
                info.AddValue(sKeyAdditionalInfoType, additionalInfo.GetType());
                info.AddValue(sKeyAdditionalInfo, additionalInfo);
            }
        }

        /// <summary>
        /// Maps each reason to a Win32 error and then to an HRESULT; every unlisted reason, Unknown
        /// and UsernameIsAmbiguous included, gets 1326.
        /// </summary>
        private static int GetErrorCode(LogonFailureReason reason)
        {
            int result;

            switch (reason)
            {
                case LogonFailureReason.AccountDisabled:
                    result = 1331;
                    break;
                case LogonFailureReason.AccountLockedOut:
                    result = 1909;
                    break;
                case LogonFailureReason.AccountExpired:
                    result = 1793;
                    break;
                case LogonFailureReason.PasswordExpired:
                    result = 1330;
                    break;
                case LogonFailureReason.PasswordMustBeChanged:
                    result = 1907;
                    break;
                case LogonFailureReason.LogonTimeIncorrect:
                    result = 1328;
                    break;
                case LogonFailureReason.AccessDenied:
                    result = 5;
                    break;
                default:
                    result = 1326;
                    break;
            }
            return ComHresult.FromWin32(result);
        }

        private static String GetMessage(LogonFailureReason reason)
        {
            // This reason has no distinct system error, so a resource string takes the place of
            // the text for 1326.
            if (reason == LogonFailureReason.UsernameIsAmbiguous)
                return AdsiStrings.ErrorUsernameIsAmbiguous;
            return ComExceptionBuilder.GetErrorMessage(GetErrorCode(reason));
        }
    }
}
