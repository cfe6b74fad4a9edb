/*
 * Passes objects whose MFA can be reset in at least one allowed place. With canResetInM365 it
 * accepts Azure AD objects or objects carrying an adm-O365ObjectId. With canResetInAdaxes it
 * accepts objects that have any adm-TotpEnrollmentInfo value. If both flags are false, no object
 * matches.
 */
using System;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Models.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria.PostFilters
{
    [Serializable]
    [CLSCompliant(false)]
    public class ResetMfaCriteriaPostFilter : CriteriaPostFilter
    {
        /// <summary>
        /// Every property that IsMatch reads must be listed here so the search loads it.
        /// </summary>
        private static readonly string[] requiredProperties = new[]
        {
            "adm-TotpEnrollmentInfo",
            "adm-DirectoryType",
            "adm-O365ObjectId",
        };

        private readonly bool canResetInM365;

        private readonly bool canResetInAdaxes;

        public ResetMfaCriteriaPostFilter(bool canResetInM365, bool canResetInAdaxes)
        {
            this.canResetInM365 = canResetInM365;
            this.canResetInAdaxes = canResetInAdaxes;
        }

        public override string[] RequiredProperties => requiredProperties;

        public override bool IsMatch(AdmSearchResult searchResult)
        {
            ExceptionHelper.ThrowIfNull(searchResult, "searchResult");

            // The checks are ORed in order and the first one that passes returns true. For
            // example, with both flags set, a non-Azure object with no O365 id but one TOTP entry
            // matches through the second block.
            if (this.canResetInM365)
            {
                if (searchResult.GetValue<int>("adm-DirectoryType") == (int)DirectoryTypes.AzureAD)
                {
                    return true;
                }

                // If this a synced object, then the object is from M365.
                if (searchResult.GetGuidValue("adm-O365ObjectId") != null)
                {
                    return true;
                }
            }

            if (this.canResetInAdaxes)
            {
                var totpEnrollmentInfo = searchResult.GetValues<string>("adm-TotpEnrollmentInfo");
                if (totpEnrollmentInfo != null && totpEnrollmentInfo.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override CriteriaPostFilterDto ToDto()
        {
            // The DTO carries both flags, which CriteriaPostFilter.FromDto passes back to the
            // constructor.
            return new ResetMfaCriteriaPostFilterDto
            {
                CanResetInM365 = this.canResetInM365,
                CanResetInAdaxes = this.canResetInAdaxes
            };
        }
    }
}
