using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Represents a report log builder.
	/// </summary>
	internal class ReportLogBuilder
	{
		#region Fields

		private List<OperationResultMessage> resultLog = new List<OperationResultMessage>();

		#endregion

		/// <summary>
		/// Adds a new message.
		/// </summary>
		/// <param name="title">Message title.</param>
		/// <param name="innerMessages">Collection of inner messages.</param>
		public void AddMessage(
			string title,
			IList<OperationResultMessage> innerMessages)
		{
			// The summary is Warning when any inner message at any depth is an error or warning,
			// and Success otherwise; errors are reported as warnings at this level. Inner messages
			// must not be null.
			OperationResultMessage m = new OperationResultMessage(
				(HasErrorOrWarning(innerMessages) ?
				OperationResultMessageType.Warning : OperationResultMessageType.Success),
				title,
				null,
				null,
				innerMessages);

			AddMessage(m);
		}

		/// <summary>
		/// Adds a new message.
		/// </summary>
		/// <param name="message">Message object.</param>
		public void AddMessage(OperationResultMessage message)
		{
			resultLog.Add(message);
		}


		/// <summary>
		/// Gets array of result message objects.
		/// </summary>
		/// <returns>Array with result messages.</returns>
		public OperationResultMessage[] GetResult()
		{
			return resultLog.ToArray();
		}

		/// <summary>
		/// Checks a log collection of the <see cref="OperationResultMessage"/> to determine whether it has an error or a warning nested/internal message.
		/// </summary>
		/// <param name="log">The log collection of the <see cref="OperationResultMessage"/>.</param>
		/// <returns><c>true</c> if the log or its internal messages have a message with either <see cref="OperationResultMessageType.Error"/> or <see cref="OperationResultMessageType.Warning"/>; otherwise <c>false</c>.</returns>
		private bool HasErrorOrWarning(IList<OperationResultMessage> log)
		{
			// Recurses through inner messages depth first and stops at the first error or warning.
			foreach (OperationResultMessage message in log)
			{
				if (message.MessageType == OperationResultMessageType.Error ||
					message.MessageType == OperationResultMessageType.Warning)
				{
					return true;
				}
				if (message.InnerMessages != null && HasErrorOrWarning(message.InnerMessages))
				{
					return true;
				}
			}

			return false;
		}
	}
}
