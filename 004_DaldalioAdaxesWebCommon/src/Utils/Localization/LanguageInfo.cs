/*
 * Pairs a culture name with its three-letter ISO language code, which is worked out once in the
 * constructor; a name that is not a known culture is used as its own code.
 */
using System.Globalization;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
    public class LanguageInfo
    {
        private string name;

        private string threeLetterISOCode;

        public LanguageInfo(string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            this.name = name;

            try
            {
                // A neutral name is widened to a specific culture first; for example, "de" becomes
                // de-DE, whose three-letter language name is "deu".
                threeLetterISOCode = CultureInfo.CreateSpecificCulture(name).ThreeLetterISOLanguageName;
            }
            catch (CultureNotFoundException)
            {
                // Just in case if the specified name isn't a standard culture name.
                threeLetterISOCode = name;
            }
        }

        public string Name
        {
            get { return name; }
        }

        public string ThreeLetterISOCode
        {
            get { return threeLetterISOCode; }
        }
    }
}
