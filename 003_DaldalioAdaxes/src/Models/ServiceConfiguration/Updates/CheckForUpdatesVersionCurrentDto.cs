namespace Daldalio.Adaxes.Models.ServiceConfiguration.Updates
{
	/// <summary>
	/// Current version information
	/// </summary>
	public class CheckForUpdatesVersionCurrentDto : CheckForUpdatesVersionDto
	{
		/// <summary>
		/// True when the current version is past its support period, as reported by the update
		/// check.
		/// </summary>
		public bool SupportEnded { get; set; }
	}
}
