namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Defines the levels of font distortion.
	/// </summary>
	public enum FontDistortionLevel {
		/// <summary>
		/// No font distortion.
		/// </summary>
		None,

		/// <summary>
		/// Low level of font distortion.
		/// </summary>
		Low,

		/// <summary>
		/// Medium level of font distortion.
		/// </summary>
		Medium,

		/// <summary>
		/// High level of font distortion.
		/// </summary>
		High
	}
}
