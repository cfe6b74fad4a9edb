/*
 * Dual COM interface for a membership rule that names a container. The container can be given as
 * an ADSI object, a DN template or a path, along with the object types to include and a search
 * scope.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;
    #region Распечатанные интерфейсы


    [Guid("437F06EC-8637-49f7-9FE1-460F7F01486A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmBusinessUnitContainerRule : IAdmBusinessUnitMembershipRule 
    {
        IADsContainer Container
        {
			[return: MarshalAs(UnmanagedType.Interface)]
            get;
			[param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }
        
        string ContainerDnTemplate 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        string ContainerPath 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        string[] ObjectTypes 
        {
			// ObjectTypes crosses COM as a SAFEARRAY of BSTRs and appears in .NET as a string
			// array.
			[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] 
            get;
			[param: In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)] 
            set;
        }

        ADS_SCOPEENUM Scope 
        {
            get;
			// The Scope setter marshals the ADS_SCOPEENUM value as a 32-bit integer.
			[param: In, MarshalAs(UnmanagedType.I4)]
            set;
        }
    }

    #endregion

}
