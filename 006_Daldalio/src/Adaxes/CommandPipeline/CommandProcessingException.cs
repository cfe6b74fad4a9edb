using Daldalio.Adaxes.Resources;
using System;

namespace Daldalio.Adaxes.CommandPipeline
{
	/// <summary>
	/// Represents an error that occurred during the command processing.
	/// </summary>
	public class CommandProcessingException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandProcessingException"/> class. 
		/// </summary>
		public CommandProcessingException()
			: base(Strings.ErrorCommandFailedToProcess)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandProcessingException"/> class.
		/// </summary>
		/// <param name="message">	The error message that explains the reason for the exception.</param>
		public CommandProcessingException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandProcessingException"/> class.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public CommandProcessingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
