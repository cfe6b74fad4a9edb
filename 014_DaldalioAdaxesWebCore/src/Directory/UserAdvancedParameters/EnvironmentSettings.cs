/*
 * Immutable holder for terminal services environment settings: the initial program and working
 * directory strings. It also holds three flags, for connecting client drives at logon, connecting
 * client printers at logon and defaulting to the main printer. The primary constructor fixes all
 * five values.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

public class EnvironmentSettings(
    string terminalServicesInitialProgram,
    string terminalServicesWorkDirectory,
    bool connectClientDrivesAtLogon,
    bool connectClientPrintersAtLogon,
    bool defaultToMainPrinter)
{
    public string TerminalServicesInitialProgram { get; } = terminalServicesInitialProgram;

    public string TerminalServicesWorkDirectory { get; } = terminalServicesWorkDirectory;

    public bool ConnectClientDrivesAtLogon { get; } = connectClientDrivesAtLogon;

    public bool ConnectClientPrintersAtLogon { get; } = connectClientPrintersAtLogon;

    public bool DefaultToMainPrinter { get; } = defaultToMainPrinter;
}
