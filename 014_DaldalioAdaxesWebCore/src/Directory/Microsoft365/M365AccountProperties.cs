/*
 * Holds a directory object's Microsoft 365 account state: object id, location, licenses, sign-in
 * block and last directory sync time in UTC.
 */
using System;
using Daldalio.Adaxes.Models.Directory;

#nullable disable

namespace Daldalio.Adaxes.Web.Core.Directory.Microsoft365
{
    public class M365AccountProperties
    {
        public Guid ObjectId { get; set; }

        public string Location { get; set; }

        public M365LicensesValueDto Licenses { get; set; }

        public bool SignInBlocked { get; set; }

        public DateTime? LastDirSyncTimeUtc { get; set; }
    }
}
