/*
 * Dual COM interface for a membership rule that names a group. The group can be given as an
 * IAdmGroup, a DN template or a path. A flag limits the rule to direct members.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;


    #region Распечатанные интерфейсы


    [Guid("43882A30-3319-4c25-AF4A-071050A1AD7A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
	public interface IAdmBusinessUnitGroupRule : IAdmBusinessUnitMembershipRule 
    {
        bool IncludeDirectMembersOnly 
        {
            get;
            set;
        }
    
        IAdmGroup Group 
        {
			// Group crosses COM as an interface pointer in both directions, and both of its string
			// alternatives are set as BSTRs.
			[return: MarshalAs(UnmanagedType.Interface)]
            get;
			[param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }
    
        string GroupDnTemplate 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    
        string GroupPath 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }


    #endregion

}
