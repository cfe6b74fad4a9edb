/*
 * An exception for a directory service that is not available, carrying an ADM_SERVICE_STATUS_ENUM
 * value alongside the error code. When no message is given, the constructors take it from
 * GetMessage for the status. The public constructors pass the same fixed Win32-derived code, while
 * the private constructor accepts any code, so Clone can keep the original code and
 * CreateVersionIncompatibleException can set a different one. The status is written by
 * GetObjectData and read back by the serialization constructor.
 */
using System;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    [Serializable]
    public class ServiceUnavailableException : DirectoryComException
    {
        /// <summary>
        /// The parameterless constructor does not set this, so it keeps the enum's default value.
        /// </summary>
        private ADM_SERVICE_STATUS_ENUM serviceStatus;
        /// <summary>
        /// The key under which the status is stored. GetObjectData and the deserializing
        /// constructor must use the same key.
        /// </summary>
        private const string sKeyServiceStatus = "serviceStatus";

        /// <summary>
        /// Uses the generic unavailable message, but leaves serviceStatus at its default instead of
        /// setting it to UNAVAILABLE.
        /// </summary>
        public ServiceUnavailableException()
            : base(AdsiStrings.ServiceUnavailable, ComHresult.FromWin32(8207))
        {
        }

        public ServiceUnavailableException(string message)
            : this(message, ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE)
        {
        }

        /// <summary>
        /// A null message falls back to GetMessage(serviceStatus). That call throws
        /// ArgumentOutOfRangeException for AVAILABLE or an unrecognised status.
        /// </summary>
        public ServiceUnavailableException(string message, ADM_SERVICE_STATUS_ENUM serviceStatus)
            : base(message ?? GetMessage(serviceStatus), ComHresult.FromWin32(8207))
        {
            this.serviceStatus = serviceStatus;
        }

        /// <summary>
        /// Takes an explicit message and inner exception and sets the status to UNAVAILABLE.
        /// </summary>
        public ServiceUnavailableException(string message, Exception inner)
            : base(message, ComHresult.FromWin32(8207), inner)
        {
            serviceStatus = ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE;
        }

        public ServiceUnavailableException(ADM_SERVICE_STATUS_ENUM serviceStatus)
            : base(GetMessage(serviceStatus), ComHresult.FromWin32(8207))
        {
            this.serviceStatus = serviceStatus;
        }

        public ServiceUnavailableException(ADM_SERVICE_STATUS_ENUM serviceStatus, Exception innerException)
            : base(GetMessage(serviceStatus), ComHresult.FromWin32(8207), innerException)
        {
            this.serviceStatus = serviceStatus;
        }

        protected ServiceUnavailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // The status is read back as an Int32 and cast to the enum.
            serviceStatus = (ADM_SERVICE_STATUS_ENUM)info.GetInt32(sKeyServiceStatus);
        }

        /// <summary>
        /// Accepts any error code. Clone uses it to keep the code, and
        /// CreateVersionIncompatibleException uses it to set a different one.
        /// </summary>
        private ServiceUnavailableException(
            string message,
            ADM_SERVICE_STATUS_ENUM serviceStatus,
            int errorCode,
            Exception innerException)
            : base(message, errorCode, innerException)
        {
            this.serviceStatus = serviceStatus;
        }

        public ADM_SERVICE_STATUS_ENUM ServiceStatus
        {
            get { return serviceStatus; }
            set { serviceStatus = value; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            base.GetObjectData(info, context);
            info.AddValue(sKeyServiceStatus, serviceStatus);
        }

        /// <summary>
        /// Keeps the message, status and error code, and replaces only the inner exception.
        /// </summary>
        public override Exception Clone(Exception innerException)
        {
            return new ServiceUnavailableException(Message, ServiceStatus, ErrorCode, innerException);
        }

        /// <summary>
        /// Compares HResult with the code that CreateVersionIncompatibleException passes.
        /// </summary>
        public bool IsVersionIncompatibleException
        {
            get { return HResult == ComHresult.FromWin32(8454); }
        }

        /// <summary>
        /// The status is AVAILABLE, so the caller must supply the message: GetMessage throws for
        /// that status.
        /// </summary>
        public static ServiceUnavailableException CreateVersionIncompatibleException(string message)
        {
            return new ServiceUnavailableException(
                message,
                ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE,
                ComHresult.FromWin32(8454),
                null);
        }

        /// <summary>
        /// Maps each unavailable status to its resource string. AVAILABLE and any unrecognised
        /// value throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetMessage(ADM_SERVICE_STATUS_ENUM status)
        {
            switch (status)
            {
                case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE:
                    return AdsiStrings.ServiceUnavailable;
                case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING:
                    return AdsiStrings.ServiceInitializing;
                case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE:
                    throw new ArgumentOutOfRangeException("status");
                case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN:
                    return AdsiStrings.ServiceShutdowning;
                case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_REPLICATING:
                    return AdsiStrings.ServiceIsSyncronizing;
                case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_WAITINGAUTH:
                    return AdsiStrings.ServiceIsWaitingForAuthorization;
                default:
                    throw new ArgumentOutOfRangeException("status");
            }
        }
    }
}
