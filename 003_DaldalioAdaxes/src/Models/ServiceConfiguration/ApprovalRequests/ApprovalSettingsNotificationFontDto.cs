using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests
{
	/// <summary>
	/// UI font settings
	/// </summary>
	public class ApprovalSettingsNotificationFontDto
	{
		/// <summary>
		/// Font name
		/// </summary>
		public string? Name { get; set; }

		/// <summary>
		/// Font size (in points)
		/// </summary>
		public int Size { get; set; }
	}
}
