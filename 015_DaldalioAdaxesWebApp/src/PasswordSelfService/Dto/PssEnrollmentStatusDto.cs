/*
 * Per-user enrollment status: one entry per factor, plus flags for re-enroll, disenroll and
 * unlock. Empty is one shared instance with a zero-length array and every flag false, so any
 * change to it is seen by every reader.
 */
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssEnrollmentStatusDto
    {
        public static readonly PssEnrollmentStatusDto Empty = new PssEnrollmentStatusDto
        {
            Factors = Array.Empty<PssFactorStatusDto>()
        };

        public PssFactorStatusDto[] Factors { get; set; }
        public bool CanReenroll { get; set; }
        public bool CanDisenroll { get; set; }
        public bool CanUnlockAccount { get; set; }
    }
}
