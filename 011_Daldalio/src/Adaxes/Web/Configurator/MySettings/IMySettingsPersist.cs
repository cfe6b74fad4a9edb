using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Configurator.MySettings;

/// <summary>
/// Save/Load user settings for Configurator
/// </summary>
public interface IMySettingsPersist
{
    /// <summary> Load settings </summary>
    MySettingsDto LoadSettings();

    /// <summary> Save settings </summary>
    OperationResult SaveSettings(MySettingsDto value);
}
