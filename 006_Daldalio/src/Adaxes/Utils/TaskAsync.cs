/*
 * Base for tasks run on a separate thread: ExecuteAsync hands the task's own cancellation token to
 * the derived code, and Abort both sets the abort flag and cancels that token. The synchronous
 * Execute throws.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Utils;

public abstract class TaskAsync : Task, ITaskAsync
{
    private CancellationTokenSource cts = new CancellationTokenSource();

    protected abstract System.Threading.Tasks.Task ExecuteAsync(CancellationToken token);

    public System.Threading.Tasks.Task ExecuteAsync()
    {
        return ExecuteAsync(cts.Token);
    }

    public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

    public override void Abort()
    {
        base.Abort();

        cts.Cancel();
    }

    public override void Execute()
    {
        throw new NotSupportedException();
    }
}
