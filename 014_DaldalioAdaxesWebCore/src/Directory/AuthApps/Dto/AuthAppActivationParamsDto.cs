namespace Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto
{
	/// <summary>
	/// Contains the user authentication application parameters needed to configure the mobile app.
	/// </summary>
	public class AuthAppActivationParamsDto
	{
		/// <summary>
		/// Gets or sets the URL of the barcode generated for the client split verification code.
		/// </summary>
		public string BarcodeUrl { get; set; }

		/// <summary>
		/// Gets or sets the username (user principal name) of the authentication app user.
		/// </summary>
		public string Username { get; set; }

		/// <summary>
		/// Gets or sets the secret key for the authentication app.
		/// </summary>
		public string SecretKey { get; set; }

		/// <summary>
		/// Gets or sets the number of characters in the verification code.
		/// </summary>
		public int CodeLength { get; set; }
	}
}
