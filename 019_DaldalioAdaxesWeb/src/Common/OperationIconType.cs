namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Defines which backend operation icon type should be used.
	/// </summary>
	public enum OperationIconType {
		/// <summary>
		/// Standard backend operation icon will be used.
		/// </summary>
		Standard,

		/// <summary>
		/// User selected backend operation icon will be used.
		/// </summary>
		Custom
	}
}
