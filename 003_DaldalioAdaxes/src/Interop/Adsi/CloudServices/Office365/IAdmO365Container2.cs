/*
 * Derives from IAdmO365Container and adds only a parameterless ping with no data of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    [ComVisible(true)]
    [Guid("D01B7247-FE90-54ED-B08B-0D1F16790776")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Container2 : IAdmO365Container
    {
        void PingIAdmO365Container2();
    }
}
