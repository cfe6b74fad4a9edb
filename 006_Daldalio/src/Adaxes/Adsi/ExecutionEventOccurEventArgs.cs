using System;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Provides data for the ExecutionEventOccur event.
	/// </summary>
	[Serializable]
	public class ExecutionEventOccurEventArgs : System.EventArgs
	{
		private readonly IAdmExecutionLogEntry entry;

		/// <summary>
		/// Initializes a new instance of the ExecutionEventOccurEventArgs class.
		/// </summary>
		/// <param name="entry">The log entry.</param>
		public ExecutionEventOccurEventArgs(IAdmExecutionLogEntry entry)
		{
			if (entry == null)
			{
				throw new ArgumentNullException("entry");
			}
			this.entry = entry;
		}

		/// <summary>
		/// Gets the log entry.
		/// </summary>
		public IAdmExecutionLogEntry Entry
		{
			get
			{
				return entry;
			}
		}
	}
}
