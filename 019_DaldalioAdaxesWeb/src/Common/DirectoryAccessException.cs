namespace Daldalio.Adaxes.Web.Common
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// An exception that is thrown when the operation isn't permited by the directory.
	/// </summary>
	[Serializable]
	public class DirectoryAccessException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryAccessException"/> class.
		/// </summary>
		public DirectoryAccessException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryAccessException"/> class.
		/// </summary>
		/// <param name="message">The message of the exception.</param>
		public DirectoryAccessException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryAccessException"/> class.
		/// </summary>
		/// <param name="message">The message of the exception.</param>
		/// <param name="innerException">The inner exception</param>
		public DirectoryAccessException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryAccessException"/> class.
		/// </summary>
		/// <param name="info">The serialization info</param>
		/// <param name="context">The streaming context</param>
		protected DirectoryAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
		{ }
	}
}
