/*
 * Holds immutable navigation settings for the browse dialog and for showing directory paths. It
 * has a main flag for the dialog, flags for where the dialog appears, and flags for whether the AD
 * and BU nodes show in the main-menu dialog. It also holds a top-level node reference, a main flag
 * for paths, and flags for where paths appear. The constructor copies each argument into a
 * readonly field, and each property returns its field unchanged. Unlike the other settings classes
 * here, it is not marked Serializable.
 */
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public class BrowsingNavigationSettings
	{
		#region Fields

		private readonly bool browseDialogEnabled;
		private readonly bool browseDialogInADSearchEnabled;
		private readonly bool browseDialogInSelectObjectEnabled;
		private readonly bool browseDialogInMainMenuEnabled;
		private readonly bool browseDialogInMainMenuDisplayADNodeEnabled;
		private readonly bool browseDialogInMainMenuDisplayBUNodeEnabled;
		/// <summary>
		/// Stored as given. The constructor does not check it, so it can be null.
		/// </summary>
		private readonly DirectoryObjectReference topLevelNode;
		private readonly bool adPathsEnabled;
		private readonly bool adPathsInObjectViewEnabled;
		private readonly bool adPathsInMouseoverHintEnabled;
		private readonly bool adPathsInAutocompleteItemsEnabled;

		#endregion

		#region Constructors

		/// <summary>
		/// Every parameter except the seventh (topLevelNode) is a bool, so two swapped flags still
		/// compile and silently change behaviour. Callers must keep this exact positional order.
		/// </summary>
		public BrowsingNavigationSettings(bool browseDialogEnabled, bool browseDialogInAdSearchEnabled, bool browseDialogInSelectObjectEnabled, bool browseDialogInMainMenuEnabled, bool browseDialogInMainMenuDisplayAdNodeEnabled, bool browseDialogInMainMenuDisplayBuNodeEnabled, DirectoryObjectReference topLevelNode, bool adPathsEnabled, bool adPathsInObjectViewEnabled, bool adPathsInMouseoverHintEnabled, bool adPathsInAutocompleteItemsEnabled)
		{
			this.browseDialogEnabled = browseDialogEnabled;
			// The parameter is spelled "Ad" and the field "AD", so the field needs no this.
			// prefix. The same holds for the "Bu"/"BU" pair below.
			browseDialogInADSearchEnabled = browseDialogInAdSearchEnabled;
			this.browseDialogInSelectObjectEnabled = browseDialogInSelectObjectEnabled;
			this.browseDialogInMainMenuEnabled = browseDialogInMainMenuEnabled;
			browseDialogInMainMenuDisplayADNodeEnabled = browseDialogInMainMenuDisplayAdNodeEnabled;
			browseDialogInMainMenuDisplayBUNodeEnabled = browseDialogInMainMenuDisplayBuNodeEnabled;
			this.topLevelNode = topLevelNode;
			this.adPathsEnabled = adPathsEnabled;
			this.adPathsInObjectViewEnabled = adPathsInObjectViewEnabled;
			this.adPathsInMouseoverHintEnabled = adPathsInMouseoverHintEnabled;
			this.adPathsInAutocompleteItemsEnabled = adPathsInAutocompleteItemsEnabled;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The dialog sub-flags below are not combined with BrowseDialogEnabled. A sub-flag can
		/// read true while the main flag is false, so callers have to test both.
		/// </summary>
		public bool BrowseDialogEnabled { get { return browseDialogEnabled; } }
		public bool BrowseDialogInADSearchEnabled { get { return browseDialogInADSearchEnabled; } }
		public bool BrowseDialogInSelectObjectEnabled { get { return browseDialogInSelectObjectEnabled; } }
		public bool BrowseDialogInMainMenuEnabled { get { return browseDialogInMainMenuEnabled; } }
		public bool BrowseDialogInMainMenuDisplayADNodeEnabled { get { return browseDialogInMainMenuDisplayADNodeEnabled; } }
		public bool BrowseDialogInMainMenuDisplayBUNodeEnabled { get { return browseDialogInMainMenuDisplayBUNodeEnabled; } }
		public DirectoryObjectReference TopLevelNode { get { return topLevelNode; } }
		/// <summary>
		/// As with the dialog flags, the path sub-flags that follow are returned as stored and are
		/// not combined with ADPathsEnabled.
		/// </summary>
		public bool ADPathsEnabled { get { return adPathsEnabled; } }
		public bool ADPathsInObjectViewEnabled { get { return adPathsInObjectViewEnabled; } }
		public bool ADPathsInMouseoverHintEnabled { get { return adPathsInMouseoverHintEnabled; } }
		public bool ADPathsInAutocompleteItemsEnabled { get { return adPathsInAutocompleteItemsEnabled; } }

		#endregion
	}
}
