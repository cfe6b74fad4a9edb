namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Second version of the group membership condition.
    /// </summary>
    [Guid("78FD81F6-35BB-40BE-9191-B590E10E2B5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmGroupMembershipCondition2 : IAdmGroupMembershipCondition
    {
        /// <summary>
        /// Pings this object to make sure the RPC proxy is connected
        /// </summary>
        /// <remarks>Not to use directly</remarks>
        void PingIAdmGroupMembershipCondition2();
    }
}
