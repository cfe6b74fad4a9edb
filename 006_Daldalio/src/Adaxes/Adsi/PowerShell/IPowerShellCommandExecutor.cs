/*
 * Disposable runner that executes IPowerShellCommand objects and offers a parameterless Test call.
 */
#nullable enable
using System;

namespace Daldalio.Adaxes.Adsi.PowerShell;

internal interface IPowerShellCommandExecutor : IDisposable
{
    void Execute(IPowerShellCommand command);
    void Test();
}
