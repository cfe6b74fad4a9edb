using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange DynamicDistributionGroup.
    /// </summary>
    [ComVisible(true)]
    [Guid("FF7EFEF7-CC1C-5081-9EBD-7291C2B7B7BD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeDynamicDistributionGroupContainer
    {
    }
}
