/*
 * Builds a PowerShell command executor from PSCommandExecutorParams; the result is IDisposable and
 * must be disposed.
 */
#nullable enable
namespace Daldalio.Adaxes.Adsi.PowerShell;

internal interface IPowerShellCommandExecutorFactory
{
    IPowerShellCommandExecutor CreateExecutor(PSCommandExecutorParams parameters);
}
