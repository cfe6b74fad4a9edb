using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Represents an action group used in action compositions (WebUI.Actions.Parts.AdmWebUICompositeAction).
    /// </summary>
    [ComVisible(true)]
    [Guid("5BEF1217-6726-5134-B3DA-51DA301EB4BB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIActionGroup
    {
        bool Enabled { get; set; }

        string DisplayName { get; set; }

        IAdmWebUIActionCollection Actions { get; }
    }
}
