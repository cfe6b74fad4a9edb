/*
 * Returns the embedded translations as a single TranslationCollection.
 */
namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public interface IEmbeddedTranslationProvider
    {
        TranslationCollection GetEmbeddedTranslations();
    }
}
