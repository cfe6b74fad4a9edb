/*
 * Loads and saves settings for a named configuration without taking a user identifier; saving
 * returns an OperationResult.
 */
using Daldalio.Adaxes.Web.App.MySettings.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.MySettings;

public interface IMySettingsPersist
{
    MySettingsDto LoadSettings(string configName);

    OperationResult SaveSettings(MySettingsDto value, string configName);
}
