/*
 * Immutable navigation settings for browsing: a browse dialog switch with three places it can
 * appear and two main-menu node options, a top-level node, and a path display switch with three
 * places it applies. The constructor sets all eleven values once, and the get-only properties
 * return them.
 */
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class BrowsingNavigationSettings
    {
        /// <summary>
        /// The placement and node flags below are stored independently of this switch; the class
        /// does not clear them when it is false.
        /// </summary>
        private readonly bool browseDialogEnabled;
        private readonly bool browseDialogInADSearchEnabled;
        private readonly bool browseDialogInSelectObjectEnabled;
        private readonly bool browseDialogInMainMenuEnabled;
        private readonly bool browseDialogInMainMenuDisplayADNodeEnabled;
        private readonly bool browseDialogInMainMenuDisplayBUNodeEnabled;
        /// <summary>
        /// Holds the reference passed in; null is not rejected.
        /// </summary>
        private readonly DirectoryObjectReference topLevelNode;
        /// <summary>
        /// As with the browse dialog group, the three path placement flags are kept apart from
        /// adPathsEnabled and are not cleared by it.
        /// </summary>
        private readonly bool adPathsEnabled;
        private readonly bool adPathsInObjectViewEnabled;
        private readonly bool adPathsInMouseoverHintEnabled;
        private readonly bool adPathsInAutocompleteItemsEnabled;

        /// <summary>
        /// The parameter names use "Ad" and "Bu" where the fields and properties use "AD" and "BU".
        /// The assignments pair them one to one, so a rename on either side must keep the pairs
        /// aligned.
        /// </summary>
        public BrowsingNavigationSettings(
            bool browseDialogEnabled,
            bool browseDialogInAdSearchEnabled,
            bool browseDialogInSelectObjectEnabled,
            bool browseDialogInMainMenuEnabled,
            bool browseDialogInMainMenuDisplayAdNodeEnabled,
            bool browseDialogInMainMenuDisplayBuNodeEnabled,
            DirectoryObjectReference topLevelNode,
            bool adPathsEnabled,
            bool adPathsInObjectViewEnabled,
            bool adPathsInMouseoverHintEnabled,
            bool adPathsInAutocompleteItemsEnabled)
        {
            this.browseDialogEnabled = browseDialogEnabled;
            // No "this." is needed here because the field name differs in case from the parameter
            // ("AD" against "Ad"), so nothing is shadowed.
            browseDialogInADSearchEnabled = browseDialogInAdSearchEnabled;
            this.browseDialogInSelectObjectEnabled = browseDialogInSelectObjectEnabled;
            this.browseDialogInMainMenuEnabled = browseDialogInMainMenuEnabled;
            // The same case difference applies to both main-menu node flags.
            browseDialogInMainMenuDisplayADNodeEnabled = browseDialogInMainMenuDisplayAdNodeEnabled;
            browseDialogInMainMenuDisplayBUNodeEnabled = browseDialogInMainMenuDisplayBuNodeEnabled;
            this.topLevelNode = topLevelNode;
            this.adPathsEnabled = adPathsEnabled;
            this.adPathsInObjectViewEnabled = adPathsInObjectViewEnabled;
            this.adPathsInMouseoverHintEnabled = adPathsInMouseoverHintEnabled;
            // Each value is stored as given, with no defaults or cross-checks.
            this.adPathsInAutocompleteItemsEnabled = adPathsInAutocompleteItemsEnabled;
        }

        public bool BrowseDialogEnabled
        {
            get { return browseDialogEnabled; }
        }

        public bool BrowseDialogInADSearchEnabled
        {
            get { return browseDialogInADSearchEnabled; }
        }

        public bool BrowseDialogInSelectObjectEnabled
        {
            get { return browseDialogInSelectObjectEnabled; }
        }

        public bool BrowseDialogInMainMenuEnabled
        {
            get { return browseDialogInMainMenuEnabled; }
        }

        public bool BrowseDialogInMainMenuDisplayADNodeEnabled
        {
            get { return browseDialogInMainMenuDisplayADNodeEnabled; }
        }

        public bool BrowseDialogInMainMenuDisplayBUNodeEnabled
        {
            get { return browseDialogInMainMenuDisplayBUNodeEnabled; }
        }

        public DirectoryObjectReference TopLevelNode
        {
            get { return topLevelNode; }
        }

        public bool ADPathsEnabled
        {
            get { return adPathsEnabled; }
        }

        public bool ADPathsInObjectViewEnabled
        {
            get { return adPathsInObjectViewEnabled; }
        }

        public bool ADPathsInMouseoverHintEnabled
        {
            get { return adPathsInMouseoverHintEnabled; }
        }

        public bool ADPathsInAutocompleteItemsEnabled
        {
            get { return adPathsInAutocompleteItemsEnabled; }
        }
    }
}
