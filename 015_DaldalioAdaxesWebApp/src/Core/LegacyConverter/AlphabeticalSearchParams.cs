/*
 * Search parameters extended by a nullable Letter, where null means no letter has been set.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    public class AlphabeticalSearchParams : SearchParams
    {
        private char? letter;

        public char? Letter
        {
            get { return letter; }
            set { letter = value; }
        }
    }
}
