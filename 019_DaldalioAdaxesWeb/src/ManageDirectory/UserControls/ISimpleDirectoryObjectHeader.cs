namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Represents directory object control that displays the object's name, description and icon.
	/// </summary>
	public interface ISimpleDirectoryObjectHeader
		: IDirectoryObjectHeader
	{
		/// <summary>
		/// Gets or sets the string that should be displayed right below the name.
		/// </summary>
		string Description { get; set; }

		/// <summary>
		/// Sets icon info
		/// </summary>
		/// <param name="iconFileName">filename of the icon to be displayed</param>
		/// <param name="altText">text associated with the icon</param>
		void SetObjectIconInfo(string iconFileName, string altText);
	}
}
