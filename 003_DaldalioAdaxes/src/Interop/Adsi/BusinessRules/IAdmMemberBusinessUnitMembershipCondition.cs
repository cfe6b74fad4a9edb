namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks whether the member that a group membership command adds or removes belongs to a business unit.
    /// </summary>
    [Guid("1CC7FF03-96AD-4D5E-BEEF-698DF9044581")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMemberBusinessUnitMembershipCondition : IAdmBusinessUnitMembershipCondition
    {

    }
}
