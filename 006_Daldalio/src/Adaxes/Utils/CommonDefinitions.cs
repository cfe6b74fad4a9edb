namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Shared definitions.
/// </summary>
public static class CommonDefinitions
{
	public const string SmtpMailValidationRegexp = @"^[a-zA-Z0-9_.%\-\+]+@([a-zA-Z0-9_\-]+\.)+[a-zA-Z0-9_\-]+$";
}
