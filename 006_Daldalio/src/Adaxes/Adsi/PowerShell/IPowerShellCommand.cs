/*
 * A command that converts itself into a PSCommand, takes the resulting PSObjects in ProcessResult,
 * and keeps warnings in its list.
 */
#nullable enable
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell;

internal interface IPowerShellCommand
{
    List<string> Warnings { get; }
    string Name { get; }

    PSCommand ToPSCommand();
    void ProcessResult(IList<PSObject> results);
}
