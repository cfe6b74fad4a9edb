namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks whether the member that a group membership command adds or removes is a specific object.
    /// </summary>
    [Guid("5B3F8198-EBF4-45F8-B8E2-3246CC8525AE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMemberSpecificObjectCondition : IAdmSpecificObjectCondition
    {

    }
}
