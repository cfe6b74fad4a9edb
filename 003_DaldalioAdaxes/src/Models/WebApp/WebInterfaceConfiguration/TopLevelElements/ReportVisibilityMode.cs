namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	/// <summary>
	/// Describes managed reports visibility mode
	/// </summary>
	public enum ReportVisibilityMode
	{
		/// <summary>
		/// All reports are managed
		/// </summary>
		All = 0,

		/// <summary>
		/// Only selected reports are managed
		/// </summary>
		ShowSpecific = 1,

		/// <summary>
		/// Only not selected reports are managed
		/// </summary>
		HideSpecific = 2
	}
}
