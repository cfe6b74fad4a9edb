namespace Daldalio.Adaxes.Models.ServiceConfiguration.Updates
{
	/// <summary>
	/// AdaxesUpdates settings.
	/// </summary>
	public class AdaxesUpdateSettingsDto
	{
		/// <summary>
		/// If this option is enabled when an update is available Adaxes automatically installs the update (scheduled task with name "AdaxesUpdater" should be configured)
		/// </summary>
		public bool AutoInstallUpdates { get; set; }
	}
}
