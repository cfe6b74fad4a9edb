/*
 * Contract for checking whether a translation collection is still current.
 */
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface ITranslationsCacheValidityChecker
    {
        bool IsUpToDate(TranslationCollection translations);
    }
}
