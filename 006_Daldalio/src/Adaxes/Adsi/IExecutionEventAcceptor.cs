/*
 * Declares an internal sink for execution log entries and a public notifier that raises execution
 * events.
 */
using System;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi
{
	internal interface IExecutionEventAcceptor
	{
		void NotifyExecutionEventOccur(IAdmExecutionLogEntry entry);
	}

	public interface IExecutionEventNotifier
	{
		event EventHandler<ExecutionEventOccurEventArgs> ExecutionEventOccur;
	}
}
