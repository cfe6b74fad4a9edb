/*
 * Immutable message describing an operation outcome: a type, text, optional source and a read-only
 * list of nested messages. Messages come either from explicit values or from an exception. With an
 * exception, its chain of inner exceptions becomes a chain of nested messages, one per level.
 * InnerMessages is never null, because missing input becomes an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
	public class OperationResultMessage
	{
		private readonly OperationResultMessageType messageType;
		private readonly string text;
		private readonly string source;
		private readonly ReadOnlyCollection<OperationResultMessage> innerMessages;

		/// <summary>
		/// The short form leaves Source null and has no inner messages.
		/// </summary>
		public OperationResultMessage(OperationResultMessageType messageType, string text)
			: this(messageType, text, null, null)
		{
		}

		public OperationResultMessage(OperationResultMessageType messageType, string text, string source, IList<OperationResultMessage> innerMessages)
		{
			this.messageType = messageType;
			this.text = text;
			this.source = source;
			// The caller's list is wrapped in a read-only view, and a null list becomes an empty
			// one.
			this.innerMessages = new ReadOnlyCollection<OperationResultMessage>(innerMessages ?? Array.Empty<OperationResultMessage>());
		}

		// [CIM-44268] Sometimes Component class return the wrapped exception, in this case we have to take inner exception message.
		public OperationResultMessage(Exception exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException(nameof(exception));
			}

			// A COM exception with this one error code is reported as ApprovalRequired; every
			// other exception, COM or not, is reported as Error.
			if (exception is COMException comException && comException.ErrorCode == -2147483638)
			{
				this.messageType = OperationResultMessageType.ApprovalRequired;
			}
			else
			{
				this.messageType = OperationResultMessageType.Error;
			}

			// Source is never assigned on this path, so exception-based messages have a null
			// Source.
			this.text = exception.Message;

			IList<OperationResultMessage> innerMessages = null;
			// Recursion makes one nested message per inner exception, so A wrapping B wrapping C
			// gives A holding B, which holds C, each with its own type check.
			if (exception.InnerException != null)
			{
				innerMessages = new[]
				{
					new OperationResultMessage(exception.InnerException)
				};
			}

			this.innerMessages = new ReadOnlyCollection<OperationResultMessage>(innerMessages ?? Array.Empty<OperationResultMessage>());
		}

		public string Source => this.source;

		public string Text => this.text;

		public OperationResultMessageType MessageType => this.messageType;

		public ReadOnlyCollection<OperationResultMessage> InnerMessages => this.innerMessages;
	}
}
