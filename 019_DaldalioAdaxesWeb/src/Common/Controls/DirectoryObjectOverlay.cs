/*
 * Chooses the status overlay index for a directory object and holds the CSS class names, sizes and
 * index constants used for the overlays.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
    public static class DirectoryObjectOverlay
    {
        public const string BigOverlayCssClass = "directoryObjOverlayBig";
        public const int BigOverlayWidth = 11;
        public const int BigOverlayHeight = 11;
        public const string SmallOverlayCssClass = "directoryObjOverlaySmall";
        public const int SmallOverlayWidth = 9;
           
        public const int DisabledOverlayIndex = 0;
        public const int ExpiredOverlayIndex = 1;

        /// <summary>
        /// Disabled is checked first, so an object that is both disabled and expired gets index 0.
        /// An object that is neither gets null, meaning no overlay.
        /// </summary>
        public static int? GetOverlayIndex(DirectoryObjectInfo directoryObjectInfo)
        {
            if (directoryObjectInfo.Disabled)
            {
                return DisabledOverlayIndex;
            }
            if (directoryObjectInfo.IsAccountExpired())
            {
                return ExpiredOverlayIndex;
            }
            return null;
        }
    }
}
