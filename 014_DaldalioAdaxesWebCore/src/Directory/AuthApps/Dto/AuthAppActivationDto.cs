using System;

namespace Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto
{
	/// <summary>
	/// Contains the user authentication application status information.
	/// </summary>
	public class AuthAppActivationDto
	{
		/// <summary>
		/// Gets or sets the application type.
		/// </summary>
		public AuthApplication App { get; set; }

		/// <summary>
		/// Gets or sets the date when the authentication application was configured.
		/// </summary>
		public DateTime Date { get; set; }
	}
}
