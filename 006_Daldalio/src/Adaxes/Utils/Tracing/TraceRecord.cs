using System;
using System.Text;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils.Tracing
{
	/// <summary>
	/// Represents single Adaxes command pipeline event
	/// </summary>
	internal class TraceRecord
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="TraceRecord"/> class.
		/// </summary>
		/// <param name="operation">Operation being traced</param>
		public TraceRecord(object operation)
		{
			// Start and end times use local time and are formatted with the invariant culture.
			this.startTime = DateTime.Now;
			this.operation = operation;
		}

		#endregion

		#region Object Overrides

		/// <summary>
		/// Convert the record to string
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "[{0}] {1}", this.startTime, operation);

			var warningProvider = operation as ITraceWarningProvider;
			if (warningProvider != null)
			{
				foreach (var warning in warningProvider.GetWarnings())
				{
					builder.AppendLine();
					builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "Warning: {0}", warning);
				}
			}

			// A record with no result yet is written as only the start line and its warnings.
			if (endTime.HasValue) // handle duplicate pre-events
			{
				builder.AppendLine();
				builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "[{0}] {1}", endTime.Value, operationResult);
			}

			return builder.ToString();
		}

		#endregion

		#region Public Properties

		public object OperationDescription
		{
			get
			{
				return this.operation;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return this.startTime;
			}
		}

		/// <summary>
		/// Gets the end time of the event represented by the record
		/// </summary>
		public DateTime? EndTime
		{
			get
			{
				return this.endTime;
			}
		}

		public object OperationResult
		{
			get
			{
				return this.operationResult;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets a success result for the event
		/// </summary>
		public void SetSuccessResult()
		{
			SetResult(DebugStrings.TraceSucceed);
		}

		/// <summary>
		/// Sets a cancelled result for the event
		/// </summary>
		public void SetCancelledResult()
		{
			SetResult(DebugStrings.TraceCancelled);
		}

		/// <summary>
		/// Sets a result for the event as a string
		/// </summary>
		/// <param name="resultMessage">Operation result as a string</param>
		public void SetResult(string resultMessage)
		{
			SetResultCore(resultMessage);
		}

		/// <summary>
		/// Sets a result for the event as an exception
		/// </summary>
		/// <param name="exception">Exception that was generated during the event execution</param>
		/// <param name="messageOnly">Trace only the exception message or the whole exception object</param>
		public void SetResult(Exception exception, bool messageOnly)
		{
			// With messageOnly set, only the message is kept; otherwise the whole exception,
			// including its stack trace through ToString, goes into the trace.
			SetResultCore((messageOnly) ? (object)exception.Message : exception);
		}

		#endregion

		#region Protected and Private Methods

		/// <summary>
		/// Sets the event's final state
		/// </summary>
		/// <param name="operationResult">Operation result</param>
		protected void SetResultCore(object operationResult)
		{
			// Can be called more than once; each call overwrites the end time and result.
			this.endTime = DateTime.Now;
			this.operationResult = operationResult;
		}

		#endregion

		readonly object operation;
		readonly DateTime startTime;

		DateTime? endTime;
		object operationResult;
	}
}
