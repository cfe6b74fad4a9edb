/*
 * The auth-app part of a reset session: which application is used and how long its code is.
 */
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssResetSessionAuthAppDto
    {
        public AuthApplication Application { get; set; } = default!;
        public int CodeLength { get; set; }
    }
}
