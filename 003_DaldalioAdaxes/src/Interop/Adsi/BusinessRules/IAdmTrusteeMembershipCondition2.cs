using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Second version of the trustee membership condition.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmTrusteeMembershipCondition2 : IAdmTrusteeMembershipCondition
    {
        void PingIAdmTrusteeMembershipCondition2();
    }
}
