using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Class that stores information about design colors settings that are used to build the UI colors for users interacting with WebUI.
    /// </summary>
    [ComVisible(true)]
    [Guid("9535EC42-8C05-5B35-A465-97C69264822A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDesignColorsSettings
    {
        int Accent1Color { get; set; }

        int Accent2Color { get; set; }

        int ActionButtonsColor { get; set; }

        int PanesBackgroundColor { get; set; }

        int PanesBorderColor { get; set; }

        int SelectedItemBackgroundColor { get; set; }

        int SelectedItemBorderColor { get; set; }

        int ErrorsAndAlertsColor { get; set; }
    }
}
