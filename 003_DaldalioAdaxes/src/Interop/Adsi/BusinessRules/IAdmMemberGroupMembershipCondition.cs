namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks whether the member that a group membership command adds or removes is a member of a group.
    /// </summary>
    [Guid("2AC74EA3-67AB-40C1-AFFC-9ED40763B57E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMemberGroupMembershipCondition : IAdmGroupMembershipCondition2
    {

    }
}
