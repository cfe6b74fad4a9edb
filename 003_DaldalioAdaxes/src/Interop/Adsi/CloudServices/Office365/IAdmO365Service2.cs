using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represent the service that could be assigned to a user account.
    /// </summary>
    [ComVisible(true)]
    [Guid("07478BC1-A99B-5359-BA7E-80878A927855")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Service2 : IAdmO365Service
    {
        bool IsAutoAssignable { get; set; }
    }
}
