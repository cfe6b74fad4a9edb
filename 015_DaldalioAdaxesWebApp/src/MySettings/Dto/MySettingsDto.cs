/*
 * One user's interface preferences, passed between the settings cache, the directory-backed store
 * and callers; the log expand mode stays null when nothing is stored.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.App.MySettings.Dto
{
	public class MySettingsDto
	{
		public string CultureName { get; set; }
		public AppStartPage StartPage { get; set; }

		public ExecutionLogExpandMode? LogExpandMode { get; set; }

		public bool DarkTheme { get; set; }
	}
}
