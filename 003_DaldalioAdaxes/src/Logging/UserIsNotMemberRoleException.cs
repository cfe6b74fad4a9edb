using System;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// An exception that is thrown user is not a member of db_datareader/db_owner roles.
	/// </summary>
	[Serializable]
	public class UserIsNotMemberRoleException : System.Runtime.InteropServices.COMException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UserIsNotMemberRoleException"/> used to building an error messages helper class.
		/// </summary>
		public UserIsNotMemberRoleException()
		{
			// Every constructor here sets the same HResult, so COM clients see one consistent code
			// for this error.
			this.HResult = unchecked((int)0x80070005);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserIsNotMemberRoleException"/> used to building an error messages helper class.
		/// </summary>
		/// <param name="message">A message that describes the errors.</param>
		public UserIsNotMemberRoleException(string message)
			:
			base(message)
		{
			this.HResult = unchecked((int)0x80070005);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserIsNotMemberRoleException"/> used to building an error messages helper class.
		/// </summary>
		/// <param name="message">A message that describes the errors.</param>
		/// <param name="inner">The error that is the cause of this exception.</param>
		public UserIsNotMemberRoleException(string message, Exception inner)
			: base(message, inner)
		{
			this.HResult = unchecked((int)0x80070005);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserIsNotMemberRoleException"/> class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected UserIsNotMemberRoleException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
