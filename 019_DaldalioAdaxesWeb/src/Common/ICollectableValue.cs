namespace Daldalio.Adaxes.Web.Common {
	/// <summary>
	/// Provides access to the collect object
	/// object that represents this value instance.
	/// Collect object is used for walking of Adaxes objects tree.
	/// </summary>
	public interface ICollectableValue {
		/// <summary>
		/// Gets the collect object that represents this value instance.
		/// Collect object is used for walking of Adaxes objects tree.
		/// </summary>
		/// <returns>The collect object for this value instance.</returns>
		object GetCollectObject();
	}
}
