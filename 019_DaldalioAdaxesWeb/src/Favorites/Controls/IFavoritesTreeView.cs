using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Favorites.Controls {
	/// <summary>
	/// Represents the tree view of the current user's favourite objects.
	/// </summary>
	public interface IFavoritesTreeView : ITreeView {
		/// <summary>
		/// Gets or sets a value indicating whether only containers are displayed.
		/// </summary>
		bool DisplayContainersOnly { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether a container node can initiate a postback.
		/// </summary>
		bool CanContainerInitiatePostBack { get; set; }
	}
}
