/*
 * Pairs a language name with its three-letter ISO code, taken from the specific culture for that
 * name. A name that .NET does not recognize as a culture is used as its own code.
 */
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Localization
{
    public class LanguageInfo
    {
        private readonly string name;
        private readonly string threeLetterISOCode;

        public LanguageInfo(string name)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            this.name = name;
            try
            {
                // A neutral name maps to a specific culture, so "de" gives "de-DE" and then the
                // code "deu".
                threeLetterISOCode = CultureInfo.CreateSpecificCulture(name).ThreeLetterISOLanguageName;
            }
            catch (CultureNotFoundException)
            {
                // An unknown culture does not fail construction; the code just repeats the name.
                threeLetterISOCode = name;
            }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string ThreeLetterISOCode
        {
            get { return this.threeLetterISOCode; }
        }
    }
}
