using System;

namespace Daldalio.Adaxes.BackupRestore
{
	/// <summary>
	/// The exception that is thrown when a Backup and restore error occurs.
	/// </summary>
	public class BackupRestoreException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BackupRestoreException"/> class.
		/// </summary>
		public BackupRestoreException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackupRestoreException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public BackupRestoreException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BackupRestoreException"/> class with a specified error message and original exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The original exception.</param>
		public BackupRestoreException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
