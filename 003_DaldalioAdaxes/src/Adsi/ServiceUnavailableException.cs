using System;
using System.Runtime.Serialization;
using System.Security;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The exception that is thrown, when connector can not find available request service.
	/// </summary>
	[Serializable]
	public class ServiceUnavailableException : DirectoryComException
	{
		/// <summary>
		/// This field is not readonly, because the ServiceStatus setter can change it after
		/// construction.
		/// </summary>
		private ADM_SERVICE_STATUS_ENUM serviceStatus;
		private const string sKeyServiceStatus = "serviceStatus";
		private const int ERROR_DS_UNAVAILABLE = 8207;

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceUnavailableException" /> class.
		/// </summary>
		public ServiceUnavailableException()
			: base(AdsiStrings.ServiceUnavailable, ComHresult.FromWin32(ERROR_DS_UNAVAILABLE)) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceUnavailableException" /> class with a specified error message.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		public ServiceUnavailableException(string message) : this(message, ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceUnavailableException" /> class with a specified error message
		/// and reason status of service.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		/// <param name="serviceStatus">The specified status of service.</param>
		public ServiceUnavailableException(string message, ADM_SERVICE_STATUS_ENUM serviceStatus)
			: base(message == null ? GetMessage(serviceStatus) : message, ComHresult.FromWin32(ERROR_DS_UNAVAILABLE))
		{
			this.serviceStatus = serviceStatus;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceUnavailableException" /> class with a specified error message
		/// and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="inner">The exception that is the cause of the current directory exception. If the 
		/// innerException parameter is not a null reference, the current exception is raised 
		/// in a catch block that handles the inner exception.</param>
		public ServiceUnavailableException(string message, Exception inner)
			: base(message, ComHresult.FromWin32(ERROR_DS_UNAVAILABLE), inner)
		{
			this.serviceStatus = ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceUnavailableException" /> class with the reason status of service.
		/// </summary>
		/// <param name="serviceStatus">The specified status of service.</param>
		public ServiceUnavailableException(ADM_SERVICE_STATUS_ENUM serviceStatus)
			: base(GetMessage(serviceStatus), ComHresult.FromWin32(ERROR_DS_UNAVAILABLE))
		{
			this.serviceStatus = serviceStatus;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceUnavailableException" /> class
		/// with the reason status of service and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="serviceStatus">The reason status of service.</param>
		/// <param name="innerException">The exception that is the cause of the current directory exception.
		/// If the <paramref name="innerException"/> parameter is not a null reference,
		/// the current exception is raised in a catch block that handles the inner exception.</param>
		public ServiceUnavailableException(ADM_SERVICE_STATUS_ENUM serviceStatus, Exception innerException)
			: base(GetMessage(serviceStatus), ComHresult.FromWin32(ERROR_DS_UNAVAILABLE), innerException)
		{
			this.serviceStatus = serviceStatus;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceUnavailableException" /> class with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
		protected ServiceUnavailableException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// The status is read with GetInt32 and written as the enum value; this relies on the
			// formatter converting the enum to int.
			this.serviceStatus = (ADM_SERVICE_STATUS_ENUM)info.GetInt32(sKeyServiceStatus);
		}

		/// <summary>
		/// Gets or sets the reason status of service.
		/// </summary>
		/// <value>The reason status of service.</value>
		public ADM_SERVICE_STATUS_ENUM ServiceStatus
		{
			get
			{
				return this.serviceStatus;
			}
			set
			{
				this.serviceStatus = value;
			}
		}

		/// <summary>
		/// When overridden in a derived class, sets the <see cref="SerializationInfo" /> with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			base.GetObjectData(info, context);
			info.AddValue(sKeyServiceStatus, this.serviceStatus);
		}

		private static string GetMessage(ADM_SERVICE_STATUS_ENUM status)
		{
			switch (status)
			{
				case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_UNAVAILABLE:
					return AdsiStrings.ServiceUnavailable;
				case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_INITIALIZING:
					return AdsiStrings.ServiceInitializing;
				case ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_AVAILABLE:
					// AVAILABLE is rejected on purpose: a service that is available gives no
					// reason to raise this exception.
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
