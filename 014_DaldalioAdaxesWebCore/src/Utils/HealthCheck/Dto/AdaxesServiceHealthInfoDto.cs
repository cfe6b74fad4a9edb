using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto
{
	/// <summary>
	///   Represents a status of Adaxes service host.
	/// </summary>
	public class AdaxesServiceHealthInfoDto
	{
		/// <summary>
		///   Gets or sets the host name of an Adaxes machine.
		/// </summary>
		[JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
		public string HostName { get; set; }

		/// <summary>
		///   Gets or sets the connection status.
		/// </summary>
		public AdaxesServiceHealthHealthStatus Status { get; set; }
	}
}
