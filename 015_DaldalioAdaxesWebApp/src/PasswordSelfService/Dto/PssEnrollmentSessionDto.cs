/*
 * The session shape returned to clients: its id, its UTC expiry, the directory object concerned,
 * and the factor entries offered for enrollment.
 */
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssEnrollmentSessionDto
    {
        public Guid Id { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public DirectoryObjectDto DirectoryObject { get; set; } = default!;
        public PssFactorEnrollmentDto[] Factors { get; set; } = default!;
    }
}
