using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// The copy object operation, with the settings of its dialog.
    /// </summary>
    [ComVisible(true)]
    [Guid("7FAAC011-844E-5044-860A-862151B9DED9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICopyObjectOperation
    {
        IAdmWebUICopyObjectSettings CopyObjectSettings { get; set; }

        /// <summary>
        /// Callers invoke it to find out whether the operation supports this interface at all.
        /// </summary>
        void PingIAdmWebUICopyObjectOperation();
    }
}
