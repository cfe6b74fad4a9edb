using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The exception that is thrown, when any of directory related operations fails.
	/// </summary>
	[Serializable]
	public class DirectoryComException : COMException
	{
		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryComException" /> class.
		/// </summary>
		public DirectoryComException()
			: this(String.Empty, COMConstants.E_FAIL, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryComException" /> class with a specified error message.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		public DirectoryComException(string message)
			: this(message, COMConstants.E_FAIL, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryComException" /> class with a specified error message
		/// and the specified error number.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		/// <param name="errorCode">The specified error number.</param>
		public DirectoryComException(string message, int errorCode)
			: this(message, errorCode, null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryComException" /> class with a specified error message
		/// and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		/// <param name="inner">The specified inner exception.</param>
		public DirectoryComException(string message, Exception inner)
			: this(message, COMConstants.E_FAIL, inner) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryComException" /> class with a specified error message,
		/// the specified error number and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The specified error message.</param>
		/// <param name="errorCode">The specified error number</param>
		/// <param name="innerException">The specified inner exception.</param>
		public DirectoryComException(string message, int errorCode, Exception innerException)
			: base(message, innerException) { this.HResult = errorCode; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryComException" /> class with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
		protected DirectoryComException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

		#endregion
	}
}
