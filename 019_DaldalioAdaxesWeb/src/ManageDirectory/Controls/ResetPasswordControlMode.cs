namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a mode of <see cref="IResetPasswordControl"/>.
	/// </summary>
	public enum ResetPasswordControlMode
	{
		/// <summary>
		/// The mode is normal. Password resetting is performed on a single object.
		/// </summary>
		SingleObject = 0,
		/// <summary>
		/// The mode is batch. Password resetting is performed on multiple objects.
		/// </summary>
		MultipleObjects = 1
	}
}
