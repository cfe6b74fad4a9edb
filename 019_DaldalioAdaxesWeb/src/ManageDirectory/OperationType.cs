namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies a type of an operation performed on a directory object.
	/// </summary>
	public enum OperationType
	{
		/// <summary>
		/// Specifies directory object creation.
		/// </summary>
		Create = 0,

		/// <summary>
		/// Specifies directory object modification.
		/// </summary>
		Edit = 1
	}
}
