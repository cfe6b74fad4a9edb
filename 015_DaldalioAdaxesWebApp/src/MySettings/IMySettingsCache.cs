/*
 * Caches each user's settings, keyed by both the user's SID and the configuration name.
 */
using Daldalio.Adaxes.Web.App.MySettings.Dto;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.App.MySettings;

public interface IMySettingsCache
{
    MySettingsDto GetSettings(Sid userSid, string configName);

    void SetSettings(Sid userSid, string configName, MySettingsDto value);
}
