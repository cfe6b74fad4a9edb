/*
 * Severity of a script log message, numbered 0 Information, 1 Warning, 2 Error.
 */
#nullable disable
namespace Daldalio.Adaxes.Adsi.Scripting;

public enum ExecuteScriptLogMessageType
{
	Information,
	Warning,
	Error
}
