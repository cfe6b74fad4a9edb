/*
 * A command pairs an action with a target object, a sender, an optional client context and
 * culture, and tracks an Id, state, execution stage, log and result. Three events report
 * execution, state changes and stage changes; Execute runs the command, and Clone copies it under
 * CloneCommandOptions.
 */
#nullable enable
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.CommandPipeline;

public interface ICommand
{
    event EventHandler<CommandEventArgs>? CommandExecuting;
    event EventHandler<CommandEventArgs>? StateChanged;
    event EventHandler<CommandEventArgs>? ExecutionStageChanged;

    Guid Id { get; }
    ICommandAction Action { get; }
    OPERATION_STATE_ENUM State { get; set; }
    IAdmExecutionLogEntryCollection ExecutionLog { get; }
    CommandExecutionStage ExecutionStage { get; set; }
    IAdmObject TargetObject { get; }
    CommandSender Sender { get; }
    ClientContext? ClientContext { get; }
    object? Result { get; }
    /// <summary>
    /// IsInPipeline has a setter, so pipeline code can mark or unmark a command while it is
    /// handled.
    /// </summary>
    bool IsInPipeline { get; set; }
    CultureInfo? CurrentCulture { get; }

    ICommand Clone(CloneCommandOptions options);
    void Execute();
}
