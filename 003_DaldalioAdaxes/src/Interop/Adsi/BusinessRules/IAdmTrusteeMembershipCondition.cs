/*
 * Dual COM interface for an IAdmCondition that pairs an ADM_ISOPERATOR_ENUM operator with an ADSI
 * group. A flag narrows the check to direct members.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;


    [Guid("16F41AD0-30D8-4748-9A57-8FDF26DBC63B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [CLSCompliant(false)]
    [ComVisible(true)]
    public interface IAdmTrusteeMembershipCondition : IAdmCondition 
    {
        
        ADM_ISOPERATOR_ENUM IsOperator 
        {
            get;
            set;
        }
        
        IADsGroup Group
        {
            // The getter returns the group as a COM interface pointer.
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
			set;
        }

        bool CheckDirectMembersOnly
        {
            get;
            set;
        }
    }

}
