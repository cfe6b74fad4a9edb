/*
 * Matches objects by TOTP enrollment state, where enrolled means adm-TotpEnrollmentInfo has at
 * least one value. With Enrolled false, it keeps only objects that have no such values. The DTO
 * round-trips the Enrolled flag.
 */
using System;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PostFilters
{
    [Serializable]
    [CLSCompliant(false)]
    public class TotpEnrolledCriteriaPostFilter : CriteriaPostFilter
    {
        private bool enrolled;

        private static readonly string[] requiredProperties = new[]
        {
            "adm-TotpEnrollmentInfo"
        };

        public override string[] RequiredProperties => requiredProperties;

        public override bool IsMatch(AdmSearchResult searchResult)
        {
            ExceptionHelper.ThrowIfNull(searchResult, "searchResult");

            var totpEnrollmentInfo = searchResult.GetValues<string>("adm-TotpEnrollmentInfo");

            // Both a null result and an empty array count as not enrolled.
            var isEnrolled = totpEnrollmentInfo != null && totpEnrollmentInfo.Length > 0;

            return Enrolled == isEnrolled;
        }

        public override CriteriaPostFilterDto ToDto()
        {
            return new TotpEnrolledCriteriaPostFilterDto
            {
                Enrolled = Enrolled
            };
        }

        public bool Enrolled
        {
            get => enrolled;
            set => enrolled = value;
        }
    }
}
