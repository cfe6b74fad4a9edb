/*
 * Groups child tasks into one task that runs them in order and checks for an abort before each
 * child. The list is copied at construction, and Abort is forwarded to every child before the base
 * abort.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Utils;

public class CompositeTask : Task
{
    private readonly TaskExecutionMode executionMode;
    private readonly ITask[] tasks;

    public CompositeTask(IEnumerable<ITask> tasks, TaskExecutionMode executionMode)
    {
        if (tasks == null)
        {
            throw new ArgumentNullException(nameof(tasks));
        }
        this.tasks = tasks.ToArray();
        this.executionMode = executionMode;
    }

    public override TaskExecutionMode ExecutionMode
    {
        get { return executionMode; }
    }

    public override void Abort()
    {
        foreach (var task in this.tasks)
        {
            task.Abort();
        }
        base.Abort();
    }

    public override void Execute()
    {
        foreach (var task in this.tasks)
        {
            // An abort only stops the loop between children, so a running child stops only through
            // its own Abort.
            if (Aborted)
            {
                return;
            }
            task.Execute();
        }
    }

    public ITask[] GetTasks()
    {
        // Returns a copy, so callers cannot reorder or replace the children.
        return (ITask[])tasks.Clone();
    }
}
