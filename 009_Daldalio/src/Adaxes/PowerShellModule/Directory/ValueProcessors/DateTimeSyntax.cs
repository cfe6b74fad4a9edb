namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

/// <summary>
/// Describes date and time value syntaxes.
/// </summary>
enum DateTimeSyntax
{
    /// <summary>
    /// Generalized Time.
    /// </summary>
    GeneralizedTime,

    /// <summary>
    /// UTC Time.
    /// </summary>
    UtcTime
}
