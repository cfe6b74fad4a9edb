/*
 * Icon file names and user-control paths for directory objects of unknown type. SmallIcon is the
 * bare file name that SelectObjectControl sends to its client script as unknownObjectTypeIcon.
 */
namespace Daldalio.Adaxes.Web.UI.Utils
{
    internal static class UnknownObjectInfo
    {
        public const string SmallIcon = "unknown.small.png";
        public const string SmallBusyIcon = "unknown.small.busy.png";
        public const string BigIcon = "unknown.big.png";
        public const string CreateIcon = "unknown.create.png";

        public const string Viewer = "~/UserControls/ManageDirectory/UnknownObjectViewer.ascx";
        public const string Editor = "~/UserControls/ManageDirectory/UnknownObjectEditor.ascx";
        public const string Creator = "~/UserControls/ManageDirectory/UnknownObjectCreator.ascx";
        public const string RenameControl = "~/UserControls/ManageDirectory/UnknownRenameControl.ascx";
    }
}
