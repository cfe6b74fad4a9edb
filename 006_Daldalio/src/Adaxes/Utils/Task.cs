/*
 * Base for tasks with an abort flag: Abort sets it atomically and Aborted reads it with volatile
 * semantics, so code running on another thread sees the request.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Utils;

public abstract class Task : ITask
{
    private int aborted = 0;
    private const int abortedValue = 1;

    public abstract TaskExecutionMode ExecutionMode { get; }

    public abstract void Execute();

    public virtual void Abort()
    {
        Interlocked.Exchange(ref aborted, abortedValue);
    }

    public bool Aborted
    {
        get { return Volatile.Read(ref aborted) == abortedValue; }
    }
}
