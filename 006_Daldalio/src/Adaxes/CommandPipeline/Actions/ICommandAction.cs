/*
 * An action that executes a command with an optional result, describes its display data for an
 * object, converts into a command, and takes an operation reason.
 */
#nullable enable
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.DisplayData;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

public interface ICommandAction : IAdmAction, IAdmAction2, IActionWithReason
{
    object? Execute(ICommand command);

    OperationDisplayDataDto GetOperationDisplayData(IAdmObject obj);
    ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context);
    void SetOperationReason(OperationReasonInfo value);
}
