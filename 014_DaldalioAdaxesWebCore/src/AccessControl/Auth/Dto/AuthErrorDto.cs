/*
 * Shapes an authentication error as a code plus loosely typed data; a separate locked-account type
 * holds an optional UTC unlock time and an unlock-allowed flag.
 */
using System;

using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto
{
    public class AuthErrorDto
    {
        public AuthErrorCode Code { get; set; }

        public object? Data { get; set; }
    }

    public class AuthErrorLockedAccountDataDto
    {
        public DateTime? UnlockDateUtc { get; set; }

        public bool UnlockAllowed { get; set; }
    }
}
