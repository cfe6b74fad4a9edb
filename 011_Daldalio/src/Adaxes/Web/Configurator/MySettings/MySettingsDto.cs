/*
 * Carries one per-user configurator preference, the dark theme flag.
 */
namespace Daldalio.Adaxes.Web.Configurator.MySettings
{
  public class MySettingsDto
  {
    public bool DarkTheme { get; set; }
  }
}
