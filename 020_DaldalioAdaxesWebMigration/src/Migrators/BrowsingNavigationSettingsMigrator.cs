/*
 * Derives Web UI browsing navigation flags from the legacy browse settings. The AD and business
 * unit node flags are copied directly. DisplayBrowseControlsOnNavigationPanel drives the browse
 * dialog and AD path flags. The summary flags ADPathsEnabled and BrowseDialogEnabled are read back
 * from the target's own properties, so their sections must run after the flags they combine are
 * written. Defaults turn every flag on and clear TopLevelNode.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
	internal class BrowsingNavigationSettingsMigrator: MigratorBase
	{
		private IAdmWebUIBrowsingNavigationSettings target;


		public BrowsingNavigationSettingsMigrator(
			IAdmWebUIBrowsingNavigationSettings target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			this.target = target;
		}


		protected override void MigrateCore(object source)
		{
			BrowseActiveDirectorySettingsElement settings =
				(BrowseActiveDirectorySettingsElement)source;

			using (new SectionMark("BrowseDialogInMainMenuDisplayADNodeEnabled"))
			{
				target.BrowseDialogInMainMenuDisplayADNodeEnabled =
					settings.DisplayBrowseActiveDirectoryNode;
			}

			using (new SectionMark("BrowseDialogInMainMenuDisplayBUNodeEnabled"))
			{
				target.BrowseDialogInMainMenuDisplayBUNodeEnabled =
					settings.DisplayBrowseBusinessUnitsNode;
			}

			using (new SectionMark("BrowseDialogInMainMenuEnabled"))
			{
				bool browseControlsEnabled =
					settings.DisplayBrowseControlsOnNavigationPanel;

				// The main menu dialog also needs at least one node. Example: controls on with
				// both nodes off gives a main menu value of false, while AD search and
				// select-object stay true.
				target.BrowseDialogInMainMenuEnabled = browseControlsEnabled &&
					(settings.DisplayBrowseActiveDirectoryNode ||
					settings.DisplayBrowseBusinessUnitsNode);

				target.BrowseDialogInADSearchEnabled = browseControlsEnabled;
				target.BrowseDialogInSelectObjectEnabled =
					browseControlsEnabled;
			}

			using (new SectionMark("ADPathsInObjectViewEnabled"))
			{
				bool pathsEnabled =
					settings.DisplayBrowseControlsOnNavigationPanel;

				target.ADPathsInObjectViewEnabled = pathsEnabled;
				target.ADPathsInMouseoverHintEnabled = pathsEnabled;
				// The autocomplete flag is set here but is not part of the ADPathsEnabled
				// calculation below.
				target.ADPathsInAutocompleteItemsEnabled = pathsEnabled;
			}

			using (new SectionMark("ADPathsEnabled"))
			{
				// Reads the values just written to the target, so moving this section above the
				// one before it would combine stale values.
				target.ADPathsEnabled =
					target.ADPathsInMouseoverHintEnabled ||
					target.ADPathsInObjectViewEnabled;
			}

			using (new SectionMark("BrowseDialogEnabled"))
			{
				// True if any one of the three dialog placements is enabled.
				target.BrowseDialogEnabled = target.BrowseDialogInADSearchEnabled
					|| target.BrowseDialogInMainMenuEnabled
					|| target.BrowseDialogInSelectObjectEnabled;
			}
		}


		protected override void SetDefaultsCore()
		{
			target.ADPathsEnabled = true;
			target.ADPathsInMouseoverHintEnabled = true;
			target.ADPathsInObjectViewEnabled = true;
			target.BrowseDialogEnabled = true;
			target.BrowseDialogInADSearchEnabled = true;
			target.BrowseDialogInMainMenuDisplayADNodeEnabled = true;
			target.BrowseDialogInMainMenuDisplayBUNodeEnabled = true;
			target.BrowseDialogInMainMenuEnabled = true;
			target.BrowseDialogInSelectObjectEnabled = true;

			target.TopLevelNode = null;
		}
	}
}
