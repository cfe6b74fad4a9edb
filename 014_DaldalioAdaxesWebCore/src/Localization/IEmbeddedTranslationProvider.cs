/*
 * Returns the embedded TranslationCollection.
 */
namespace Daldalio.Adaxes.Web.Core.Localization
{
	public interface IEmbeddedTranslationProvider
	{
		TranslationCollection GetEmbeddedTranslations();
	}
}
