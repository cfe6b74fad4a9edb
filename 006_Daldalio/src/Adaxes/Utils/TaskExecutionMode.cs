/*
 * Chooses whether a task runs on the thread pool or its own thread.
 */
namespace Daldalio.Adaxes.Utils;

public enum TaskExecutionMode {
	ThreadPool,
	SeparateThread,
}
