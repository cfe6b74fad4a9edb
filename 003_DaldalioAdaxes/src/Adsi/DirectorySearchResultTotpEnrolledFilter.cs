/*
 * Matches search results whose adm-TotpEnrollmentInfo property is loaded and holds values. IsMatch
 * returns false when the property is missing from the result, and otherwise checks the property's
 * value list.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    [System.Serializable]
    public class DirectorySearchResultTotpEnrolledFilter : DirectorySearchResultFilter
    {
        private const string totpEnrollmentInfoPropertyName = "adm-TotpEnrollmentInfo";

        /// <summary>
        /// This property is expression-bodied, so each read builds a new one-element array; the
        /// loop below reads it twice on every pass.
        /// </summary>
        public override string[] RequiredAttributes => new string[] { totpEnrollmentInfoPropertyName };

        public override bool IsMatch(AdmSearchResult searchResult)
        {
            if (!IsRequiredAttributesLoaded(searchResult)) {
                return false;
            }

            return IsTotpEnrolled(searchResult);
        }

        private bool IsRequiredAttributesLoaded(AdmSearchResult searchResult)
        {
            for (int i = 0; i < RequiredAttributes.Length; ++i) {
                string requiredProperty = RequiredAttributes[i];
                if (!searchResult.ContainsProperty(requiredProperty)) {
                    return false;
                }
            }

            return true;
        }

        private static bool IsTotpEnrolled(AdmSearchResult searchResult)
        {
            // The property is known to be present here, so a property loaded with no values does
            // not count as enrolled.
            return !AdmSearchResult.ExtractValues(searchResult, totpEnrollmentInfoPropertyName).IsNullOrEmpty();
        }
    }
}
