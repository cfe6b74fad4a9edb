using System;

namespace Daldalio.Adaxes.Web.Authentication {
	/// <summary>
	/// Specifies the type of authentication used in web interface.
	/// </summary>
	[Serializable]
	public enum AuthenticationType {
		/// <summary>
		/// No authentication is required.
		/// </summary>
		None,

		/// <summary>
		/// Windows authentication.
		/// </summary>
		Windows,

		/// <summary>
		/// Forms authentication.
		/// </summary>
		Forms
	}
}
