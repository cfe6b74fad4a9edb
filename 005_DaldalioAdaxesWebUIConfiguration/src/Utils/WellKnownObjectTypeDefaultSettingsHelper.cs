using System.Collections.Generic;

using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
    /// <summary>
    /// The settings a new object type element of the web interface starts with. No per-type table
    /// stands in the tree, so every object type gets the web interface's plain viewer, creator,
    /// editor and rename controls (the paths the web interface itself falls back to) and shows all
    /// its control tabs.
    /// </summary>
    internal static class WellKnownObjectTypeDefaultSettingsHelper
    {
        private static readonly WellKnownObjectTypeDefaultSettings defaults = CreateDefaults();

        /// <summary>The default settings of the object type.</summary>
        internal static WellKnownObjectTypeDefaultSettings GetWellKnownObjectTypeSettings(string objectType)
        {
            return defaults;
        }

        /// <summary>Gives a new object type element the default control paths.</summary>
        internal static void SetDefaultObjectTypeElementSettings(DirectoryObjectTypeElement element)
        {
            var settings = GetWellKnownObjectTypeSettings(element.Name);
            element.ObjectViewer.ControlPath = settings.ControlPaths[WebInterfaceObjectControlType.Viewer];
            element.ObjectCreator.ControlPath = settings.ControlPaths[WebInterfaceObjectControlType.Creator];
            element.ObjectEditor.ControlPath = settings.ControlPaths[WebInterfaceObjectControlType.Editor];
            element.ObjectRenameControl.ControlPath = settings.ControlPaths[WebInterfaceObjectControlType.RenameControl];
        }

        private static WellKnownObjectTypeDefaultSettings CreateDefaults()
        {
            var settings = new WellKnownObjectTypeDefaultSettings();
            settings.ControlPaths[WebInterfaceObjectControlType.Viewer] = "~/ManageDirectory/UserControls/PlainDirectoryObjectViewer.ascx";
            settings.ControlPaths[WebInterfaceObjectControlType.Creator] = "~/ManageDirectory/UserControls/PlainDirectoryObjectCreator.ascx";
            settings.ControlPaths[WebInterfaceObjectControlType.Editor] = "~/ManageDirectory/UserControls/PlainDirectoryObjectEditor.ascx";
            settings.ControlPaths[WebInterfaceObjectControlType.RenameControl] = "~/ManageDirectory/UserControls/PlainRenameControl.ascx";
            return settings;
        }
    }
}
