using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	/// <summary>
	/// Switch that adds a directory object to the current user's favorites or removes it.
	/// </summary>
	public interface IFavoriteSwitch : IControl
	{
		/// <summary>
		/// Gets or sets the GUID of the object the switch is for.
		/// </summary>
		byte[] ObjectId { get; set; }

		/// <summary>
		/// Gets or sets the name of the object the switch is for.
		/// </summary>
		string ObjectName { get; set; }
	}
}
