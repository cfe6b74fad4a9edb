using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Defines navigation settings.
	/// </summary>
	public class BrowsingNavigationSettings
	{
		/// <summary>
		/// All fields are readonly and set only in the constructor, so an instance never changes
		/// after it is built and can be shared between requests.
		/// </summary>
		private readonly bool browseDialogEnabled;
		private readonly bool browseDialogInADSearchEnabled;
		private readonly bool browseDialogInSelectObjectEnabled;
		private readonly bool browseDialogInMainMenuEnabled;
		private readonly bool browseDialogInMainMenuDisplayADNodeEnabled;
		private readonly bool browseDialogInMainMenuDisplayBUNodeEnabled;
		/// <summary>
		/// Stored as given; the constructor does not check it for null, so a null top level node
		/// passes through to callers of TopLevelNode.
		/// </summary>
		private readonly DirectoryObjectReference topLevelNode;
		private readonly bool adPathsEnabled;
		private readonly bool adPathsInObjectViewEnabled;
		private readonly bool adPathsInMouseoverHintEnabled;
		private readonly bool adPathsInAutocompleteItemsEnabled;

		/// <summary>
		/// Initialize a new instance of the <see cref="BrowsingNavigationSettings" /> class.
		/// </summary>
		/// <param name="browseDialogEnabled">Indicates whether the browse dialog is enabled.</param>
		/// <param name="browseDialogInAdSearchEnabled">Indicates whether the browse dialog in the search form is enabled.</param>
		/// <param name="browseDialogInSelectObjectEnabled">Indicates whether the browse dialog in search form's 'Select Object' window is enabled.</param>
		/// <param name="browseDialogInMainMenuEnabled">Indicates whether the browse dialog in the main menu is enabled.</param>
		/// <param name="browseDialogInMainMenuDisplayAdNodeEnabled">Indicates whether the browse dialog in the main menu may display AD node.</param>
		/// <param name="browseDialogInMainMenuDisplayBuNodeEnabled">Indicates whether the browse dialog in the main menu may display business unit node.</param>
		/// <param name="topLevelNode">The maximum object to show in browse dialog.</param>
		/// <param name="adPathsEnabled">Indicates whether Active Directory paths are enabled.</param>
		/// <param name="adPathsInObjectViewEnabled">Indicates whether Active Directory paths are enabled in object view.</param>
		/// <param name="adPathsInMouseoverHintEnabled">Indicates whether Active Directory paths are enabled in mouseover hints in Search forms, List Views and Identity Selection dialog.</param>
		/// <param name="adPathsInAutocompleteItemsEnabled">Indicates whether Active Directory paths can be entered in contextual and quick search filters.</param>
		public BrowsingNavigationSettings(
			bool browseDialogEnabled, bool browseDialogInAdSearchEnabled, bool browseDialogInSelectObjectEnabled,
			bool browseDialogInMainMenuEnabled, bool browseDialogInMainMenuDisplayAdNodeEnabled,
			bool browseDialogInMainMenuDisplayBuNodeEnabled, DirectoryObjectReference topLevelNode,
			bool adPathsEnabled, bool adPathsInObjectViewEnabled, bool adPathsInMouseoverHintEnabled,
			bool adPathsInAutocompleteItemsEnabled)
		{
			// Parameters spelled with "Ad" and "Bu" map to fields spelled "AD" and "BU"; keep that
			// pairing when adding or reordering arguments, since every value here is a bool and a
			// swap still compiles.
			this.browseDialogEnabled = browseDialogEnabled;
			this.browseDialogInADSearchEnabled = browseDialogInAdSearchEnabled;
			this.browseDialogInSelectObjectEnabled = browseDialogInSelectObjectEnabled;
			this.browseDialogInMainMenuEnabled = browseDialogInMainMenuEnabled;
			this.browseDialogInMainMenuDisplayADNodeEnabled = browseDialogInMainMenuDisplayAdNodeEnabled;
			this.browseDialogInMainMenuDisplayBUNodeEnabled = browseDialogInMainMenuDisplayBuNodeEnabled;
			// No validation is done on any argument, so any combination of flags is accepted,
			// including sub-options turned on while BrowseDialogEnabled or ADPathsEnabled is
			// false.
			this.topLevelNode = topLevelNode;
			this.adPathsEnabled = adPathsEnabled;
			this.adPathsInObjectViewEnabled = adPathsInObjectViewEnabled;
			this.adPathsInMouseoverHintEnabled = adPathsInMouseoverHintEnabled;
			this.adPathsInAutocompleteItemsEnabled = adPathsInAutocompleteItemsEnabled;
		}

		/// <summary>
		/// Gets a value indicating whether the browse dialog is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if browse dialog is enabled; otherwise, <c>false</c>.
		/// </value>
		public bool BrowseDialogEnabled
		{
			get
			{
				return browseDialogEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the browse dialog in the search form is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if browse dialog in the search form is enabled; otherwise, <c>false</c>.
		/// </value>
		public bool BrowseDialogInADSearchEnabled
		{
			get
			{
				return browseDialogInADSearchEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the browse dialog in search form's 'Select Object' window is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if browse dialog in the search form is enabled; otherwise, <c>false</c>.
		/// </value>
		public bool BrowseDialogInSelectObjectEnabled
		{
			get
			{
				return browseDialogInSelectObjectEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the browse dialog in the main menu is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if browse dialog in the main menu is enabled; otherwise, <c>false</c>.
		/// </value>
		public bool BrowseDialogInMainMenuEnabled
		{
			get
			{
				return browseDialogInMainMenuEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the browse dialog in the main menu may display AD node.
		/// </summary>
		/// <value>
		/// <c>true</c> if the browse dialog may display AD node; otherwise, <c>false</c>.
		/// </value>
		public bool BrowseDialogInMainMenuDisplayADNodeEnabled
		{
			get
			{
				return browseDialogInMainMenuDisplayADNodeEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the browse dialog in the main menu may display business unit node.
		/// </summary>
		/// <value>
		/// <c>true</c> if the browse dialog may display business unit node; otherwise, <c>false</c>.
		/// </value>
		public bool BrowseDialogInMainMenuDisplayBUNodeEnabled
		{
			get
			{
				return browseDialogInMainMenuDisplayBUNodeEnabled;
			}
		}

		/// <summary>
		/// Gets the maximum object to show in browse dialog.
		/// </summary>
		public DirectoryObjectReference TopLevelNode
		{
			get
			{
				return topLevelNode;
			}
		}

		/// <summary>
		/// Gets a value indicating whether Active Directory paths are enabled.
		/// </summary>
		/// <value>
		///   <c>true</c> if <c>Active Directory</c> paths are enabled; otherwise, <c>false</c>.
		/// </value>
		public bool ADPathsEnabled
		{
			// This flag is stored apart from the three ADPathsIn flags below; nothing in this
			// class makes them depend on it, so callers that want it as a master switch must check
			// it themselves.
			get
			{
				return adPathsEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether Active Directory paths are enabled in object view.
		/// </summary>
		/// <value>
		///   <c>true</c> if <c>Active Directory</c> paths are enabled; otherwise, <c>false</c>.
		/// </value>
		public bool ADPathsInObjectViewEnabled
		{
			get
			{
				return adPathsInObjectViewEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether Active Directory paths are enabled in mouseover hints in Search forms, List Views and Identity Selection dialog.
		/// </summary>
		public bool ADPathsInMouseoverHintEnabled
		{
			get
			{
				return adPathsInMouseoverHintEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether Active Directory paths can be entered in contextual and quick search filters.
		/// </summary>
		public bool ADPathsInAutocompleteItemsEnabled
		{
			get
			{
				return adPathsInAutocompleteItemsEnabled;
			}
		}
	}
}
