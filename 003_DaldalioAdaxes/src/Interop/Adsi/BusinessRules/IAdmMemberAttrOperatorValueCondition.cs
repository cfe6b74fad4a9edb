namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Checks a property of the member that a group membership command adds or removes.
    /// </summary>
    [Guid("76A427EC-DDC0-4E1E-A748-DFD93F488F2D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmMemberAttrOperatorValueCondition : IAdmAttrOperatorValueCondition
    {

    }
}
