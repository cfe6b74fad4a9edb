namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Defines the intensity levels of a CAPTCHA image noise.
	/// </summary>
	public enum NoiseLevel {
		/// <summary>
		/// The image is created without noise.
		/// </summary>
		None,

		/// <summary>
		/// Low intensity level.
		/// </summary>
		Low,

		/// <summary>
		/// Medium intensity level.
		/// </summary>
		Medium,

		/// <summary>
		/// High intensity level.
		/// </summary>
		High
	}
}
