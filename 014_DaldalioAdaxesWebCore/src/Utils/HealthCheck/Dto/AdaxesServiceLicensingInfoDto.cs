using Daldalio.Adaxes.Models.ServiceConfiguration.Licensing;

namespace Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto
{
	/// <summary>
	///   Represents a licensing status of Adaxes service host.
	/// </summary>
	public class AdaxesServiceLicensingInfoDto
	{
		/// <summary>
		/// Gets or sets the status.
		/// </summary>
		public LicensingStatus Status { get; set; }
	}
}
