using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The Exchange container of the configuration partition, with a lookup for the organizations.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeConfigurationContainer
        : IAdmTop, IADs
    {
        IAdmObjects GetExchangeOrganizations();
    }
}
