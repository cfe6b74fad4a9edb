using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests
{
	/// <summary>
	/// Retention settings.
	/// </summary>
	public class ApprovalSettingsRetentionDto
	{
		/// <summary>
		/// The period during which Adaxes stores server request details after being processed. If not set requests will be stored for 30 days after being processed.
		/// </summary>
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public int? ProcessedRequestRetentionDays { get; set; }

		/// <summary>
		/// The period during which Adaxes stores server requests pending for approval. If not set requests will be stored for 180 days from creation.
		/// </summary>
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public int? PendingRequestRetentionDays { get; set; }
	}
}
