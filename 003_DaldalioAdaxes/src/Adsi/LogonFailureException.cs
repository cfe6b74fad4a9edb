using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Represents logon failure error.
	/// </summary>
	[Serializable]
	public class LogonFailureException : DirectoryComException
	{
		private readonly LogonFailureReason reason;
		private readonly object additionalInfo;

		private const string sKeyReason = "reason";
		private const string sKeyAdditionalInfoType = "additionalInfoType";
		private const string sKeyAdditionalInfo = "additionalInfo";

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class.
		/// </summary>
		public LogonFailureException() :
			base(Resources.AdsiStrings.ErrorLogonFailure,
					ComHresult.FromWin32(COMConstants.ERROR_LOGON_FAILURE))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class.
		/// </summary>
		/// <param name="message">The error message.</param>
		public LogonFailureException(string message) :
			base(message, ComHresult.FromWin32(COMConstants.ERROR_LOGON_FAILURE))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="inner">The inner exception.</param>
		public LogonFailureException(string message, Exception inner) :
			base(message, ComHresult.FromWin32(COMConstants.ERROR_LOGON_FAILURE), inner)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class.
		/// </summary>
		/// <param name="reason">The reason why the logon failed.</param>
		/// <param name="message">The error message.</param>
		/// <param name="inner">The inner exception.</param>
		public LogonFailureException(LogonFailureReason reason, string message, Exception inner) :
			this(reason, null, message, inner)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class.
		/// </summary>
		/// <param name="reason">The reason why the logon failed.</param>
		/// <param name="additionalInfo">Additional information, such as
		/// the range of acceptable logon hours.</param>
		/// <param name="message">The error message.</param>
		/// <param name="inner">The inner exception.</param>
		public LogonFailureException(LogonFailureReason reason, object additionalInfo,
											string message, Exception inner) :
			base(message, GetErrorCode(reason), inner)
		{
			this.reason = reason;
			this.additionalInfo = additionalInfo;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class.
		/// </summary>
		/// <param name="reason">The reason why the logon failed.</param>
		public LogonFailureException(LogonFailureReason reason) : this(reason, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class.
		/// </summary>
		/// <param name="reason">The reason why the logon failed.</param>
		/// <param name="additionalInfo">Additional information, such as
		/// the range of acceptable logon hours.</param>
		public LogonFailureException(LogonFailureReason reason, object additionalInfo) :
			base(GetMessage(reason), GetErrorCode(reason))
		{
			this.reason = reason;
			this.additionalInfo = additionalInfo;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LogonFailureException" />
		/// class with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> that
		/// holds the serialized object data.</param>
		/// <param name="context">The <see cref="StreamingContext" />
		/// that contains contextual information about the source or
		/// destination.</param>
		protected LogonFailureException(SerializationInfo info,
										 StreamingContext context) :
			base(info, context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			// An exception may be GetObjectData-ed with an older version
			// of the serialization API with these values absent, so protect
			// against it.
			try
			{
				// A missing reason key falls back to Unknown, so data written without these keys
				// can still be deserialized.
				reason = (LogonFailureReason)info.GetInt32(sKeyReason);
			}
			catch (SerializationException)
			{
				reason = LogonFailureReason.Unknown;
			}

			try
			{
				// The runtime type is stored next to the value so the value can be read back as
				// that same type.
				Type type = (Type)info.GetValue(sKeyAdditionalInfoType, typeof(Type));
				additionalInfo = info.GetValue(sKeyAdditionalInfo, type);
			}
			catch (SerializationException)
			{
				additionalInfo = null;
			}
		}

		/// <summary>
		/// Gets the reason, why the logon failed.
		/// </summary>
		/// <value>The reason, why the logon failed.</value>
		public LogonFailureReason Reason
		{
			get { return reason; }
		}

		/// <summary>
		/// Gets the additional information.
		/// </summary>
		/// <value>The additional information, such as
		/// the range of acceptable logon hours.</value>
		public object AdditionalInfo
		{
			get { return additionalInfo; }
		}

		#region ISerializable Members

		/// <summary>
		/// When overridden in a derived class, sets the <see cref="SerializationInfo" />
		/// with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized
		/// object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext" /> that contains contextual
		/// information about the source or destination.</param>
		/// <exception cref="ArgumentNullException">
		///   <paramref name="info" /> is a null reference (Nothing in Visual Basic).
		/// </exception>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			base.GetObjectData(info, context);
			info.AddValue(sKeyReason, (int)Reason);

			// Both keys are written only when additionalInfo is set; the deserializing constructor
			// turns their absence into null.
			if (additionalInfo != null)
			{
				info.AddValue(sKeyAdditionalInfoType, additionalInfo.GetType());
				info.AddValue(sKeyAdditionalInfo, additionalInfo);
			}
		}

		#endregion

		/// <summary>
		/// Maps each reason to a Win32 code and wraps it as an HRESULT. Any reason with no case
		/// here, including UsernameIsAmbiguous and Unknown, maps to ERROR_LOGON_FAILURE.
		/// </summary>
		private static int GetErrorCode(LogonFailureReason reason)
		{
			int win32Code;

			switch (reason)
			{
				case LogonFailureReason.AccountDisabled:
				win32Code = COMConstants.ERROR_ACCOUNT_DISABLED;
					break;
				case LogonFailureReason.AccountLockedOut:
				win32Code = COMConstants.ERROR_ACCOUNT_LOCKED_OUT;
					break;
				case LogonFailureReason.AccountExpired:
				win32Code = COMConstants.ERROR_ACCOUNT_EXPIRED;
					break;
				case LogonFailureReason.PasswordExpired:
				win32Code = COMConstants.ERROR_PASSWORD_EXPIRED;
					break;
				case LogonFailureReason.PasswordMustBeChanged:
				win32Code = COMConstants.ERROR_PASSWORD_MUST_CHANGE;
					break;
				case LogonFailureReason.LogonTimeIncorrect:
				win32Code = COMConstants.ERROR_INVALID_LOGON_HOURS;
					break;
				default:
				win32Code = COMConstants.ERROR_LOGON_FAILURE;
					break;
			}

			return ComHresult.FromWin32(win32Code);
		}

		private static string GetMessage(LogonFailureReason reason)
		{
			// UsernameIsAmbiguous has its own text, because its error code is the generic logon
			// failure, whose system message would not explain the cause.
			if (reason == LogonFailureReason.UsernameIsAmbiguous)
				return Resources.AdsiStrings.ErrorUsernameIsAmbiguous;

			return ComExceptionBuilder.GetErrorMessage(GetErrorCode(reason));
		}
	}
}
