/*
 * Holds the single string Value carried by a transliteration request.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Api;

public class TransliterateRequest
{
    public string Value { get; set; }
}
