/*
 * Contract for getting and setting a user's UI settings, keyed by both the user SID and the
 * application name.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.UISettings
{
    public interface IAuthenticatedUserUISettingsCache
    {
        AuthenticatedUserUISettings GetSettings(Sid userSid, string applicationName);

        void SetSettings(Sid userSid, string applicationName, AuthenticatedUserUISettings settings);
    }
}
