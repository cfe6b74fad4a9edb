using System;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.CommandPipeline
{
	/// <summary>
	/// The exception that is thrown when the command is canceled.
	/// </summary>
	/// <remarks>
	/// This exception should only be thrown by command processor.
	/// </remarks>
	public class CancelCommandException : Exception
	{
		public CancelCommandException()
			: this(String.Empty)
		{
		}

		/// <summary>
		/// The message is the trimmed reason, or a default cancellation text when the reason is
		/// null or blank.
		/// </summary>
		public CancelCommandException(string reason)
			: base(BuildErrorMessage(reason))
		{
			this.reason = reason;
		}

		public CancelCommandException(string reason, Exception innerException)
      : base(BuildErrorMessage(reason), innerException)
		{
			this.reason = reason;
		}

		public string Reason
		{
			get
			{
        // Null gives an empty string; otherwise the trimmed reason is returned, so whitespace-only
        // input gives an empty string.
        if (String.IsNullOrEmpty(reason))
        {
          return String.Empty;
        }

        return reason.Trim();
			}
		}

		private static string BuildErrorMessage(string reason)
		{
      if (reason != null)
      {
        reason = reason.Trim();
      }

      if (String.IsNullOrEmpty(reason))
      {
        return Strings.ErrorOperationCanceledExceptionMsg;
      }

      return reason;
		}

		private string reason;
	}
}
