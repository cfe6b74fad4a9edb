using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Models.OperationExecution
{
	/// <summary>
	/// A message of an operation result as the web apps hand it out: a type, a text, an optional
	/// source and nested messages. Unlike OperationResultMessage, the nested list can still be added to.
	/// </summary>
	public class OperationResultMessageDto
	{
		// The HRESULT with which a component reports that the operation waits for approval.
		private const int ApprovalRequiredHresult = -2147483638;

		public OperationResultMessageDto(OperationResultMessageType messageType, string text, string source,
			IList<OperationResultMessageDto> innerMessages)
		{
			this.MessageType = messageType;
			this.Text = text;
			this.Source = source;
			// A null inner list becomes empty, so InnerMessages is never null.
			this.InnerMessages = new List<OperationResultMessageDto>(innerMessages ?? Array.Empty<OperationResultMessageDto>());
		}

		public OperationResultMessageType MessageType { get; }

		public string Text { get; }

		public string Source { get; }

		public IList<OperationResultMessageDto> InnerMessages { get; }

		/// <summary>
		/// A wrapped exception gives one nested message per level of inner exceptions.
		/// </summary>
		public static OperationResultMessageDto Create(Exception exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException(nameof(exception));
			}

			var messageType = exception is COMException comException && comException.ErrorCode == ApprovalRequiredHresult
				? OperationResultMessageType.ApprovalRequired
				: OperationResultMessageType.Error;
			var innerMessages = exception.InnerException != null
				? new[] { Create(exception.InnerException) }
				: null;
			return new OperationResultMessageDto(messageType, exception.Message, null, innerMessages);
		}

		/// <summary>
		/// The entry's sub-entries become the nested messages.
		/// </summary>
		public static OperationResultMessageDto Create(IAdmExecutionLogEntry logEntry)
		{
			if (logEntry == null)
			{
				throw new ArgumentNullException(nameof(logEntry));
			}

			OperationResultMessageDto[] innerMessages = logEntry.SubEntries != null
				? Create(logEntry.SubEntries, false)
				: null;
			// Both enumerations follow ADM_OPERATIONRESULTMESSAGETYPE_ENUM.
			return new OperationResultMessageDto((OperationResultMessageType)logEntry.Type, logEntry.Message,
				logEntry.Source, innerMessages);
		}

		/// <summary>
		/// With skipSingleError, a log whose only entry is an error gives no messages, because that
		/// entry repeats the text of the exception reported beside it.
		/// </summary>
		public static OperationResultMessageDto[] Create(IAdmExecutionLogEntryCollection executionLog, bool skipSingleError)
		{
			if (executionLog == null || executionLog.Count == 0)
			{
				return Array.Empty<OperationResultMessageDto>();
			}

			if (skipSingleError && executionLog.Count == 1 &&
				(OperationResultMessageType)executionLog[0].Type == OperationResultMessageType.Error)
			{
				return Array.Empty<OperationResultMessageDto>();
			}

			var result = new List<OperationResultMessageDto>(executionLog.Count);
			foreach (IAdmExecutionLogEntry logEntry in executionLog)
			{
				result.Add(Create(logEntry));
			}

			return result.ToArray();
		}
	}
}
