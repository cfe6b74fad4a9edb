/*
 * Gives executors one interface over the confirmation, error, progress and message-stream members
 * that cmdlets and providers share, plus session state and the stop flag, so the same code can
 * serve both.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Wrapper interface for System.Management.Automation.Cmdlet
/// and System.Management.Automation.Provider.CmdletProvider.
/// </summary>
interface IPowerShellObject
{
    // ISessionState

    ISessionState SessionState { get; }

    // Methods

    bool ShouldContinue(string query, string caption);
    /// <summary>
    /// In PowerShell, yesToAll becomes true when the user answers Yes to All, so later calls that
    /// pass the same variable skip the prompt.
    /// </summary>
    bool ShouldContinue(string query, string caption, ref bool yesToAll, bool noToAll);
    bool ShouldProcess(string target, string action);
    bool ShouldProcess(string verboseDescription, string verboseWarning, string caption);
    void ThrowTerminatingError(ErrorRecord errorRecord);
    void WriteDebug(string text);
    void WriteError(ErrorRecord errorRecord);
    void WriteProgress(ProgressRecord progressRecord);
    void WriteVerbose(string text);
    void WriteWarning(string text);

    // Properties

    bool Stopping { get; }
}
