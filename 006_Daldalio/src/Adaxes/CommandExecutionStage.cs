/*
 * Execution stages of a command, from not executed through being executed to executed.
 */
namespace Daldalio.Adaxes
{
    public enum CommandExecutionStage
    {
        NotExecuted = 0,
        BeingExecuted = 1,
        Executed = 2,
    }
}
