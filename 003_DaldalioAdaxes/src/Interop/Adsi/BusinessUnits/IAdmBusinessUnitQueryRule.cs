/*
 * Dual COM interface for a membership rule defined by a query. The base object is given as a path
 * or a DN template, along with a search scope. The IAdmCriteria are read and replaced through a
 * separate get and set pair of methods rather than a property.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.Criteria;


    #region Распечатанные интерфейсы

    [Guid("270A24E4-8386-4d84-8BA8-64F7066792A8")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmBusinessUnitQueryRule : IAdmBusinessUnitMembershipRule 
    {
        string BaseObjectPath 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        string BaseObjectDnTemplate 
        {
            get;
			[param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        ADS_SCOPEENUM Scope 
        {
            get;
			// The Scope setter marshals the ADS_SCOPEENUM value as a 32-bit integer.
			[param: In, MarshalAs(UnmanagedType.I4)]
            set;
        }
    
        IAdmCriteria GetCriteria();
    
        void SetCriteria(
			[In, MarshalAs(UnmanagedType.Interface)]
            IAdmCriteria criteriaArg);
    }


    #endregion

}
