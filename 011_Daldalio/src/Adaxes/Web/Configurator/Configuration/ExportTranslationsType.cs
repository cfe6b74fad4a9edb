namespace Daldalio.Adaxes.Web.Configurator.Configuration;
/// <summary>
/// Supported file types for translations
/// </summary>
public enum ExportTranslationsType
{
    /// <summary>
    /// Xliff file
    /// </summary>
    Xliff,


    /// <summary>
    /// JSON-file
    /// </summary>
    Json,


    /// <summary>
    /// CSV-file
    /// </summary>
    Csv
}
