/*
 * A unit of work with an execution mode, run by Execute and stopped by Abort.
 */
namespace Daldalio.Adaxes.Utils;

public interface ITask
{
	TaskExecutionMode ExecutionMode { get; }
	void Abort();
	void Execute();
}
