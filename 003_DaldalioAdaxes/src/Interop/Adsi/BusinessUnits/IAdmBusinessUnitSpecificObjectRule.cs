namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Rule that takes one specific object, given by the object, a DN template or an ADS path.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
	public interface IAdmBusinessUnitSpecificObjectRule : IAdmBusinessUnitMembershipRule 
    {
        IAdmTop Object 
        {
			[return: MarshalAs(UnmanagedType.Interface)]
            get;
			[param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }
    
        string ObjectDnTemplate 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    
        string ObjectPath 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }

}
