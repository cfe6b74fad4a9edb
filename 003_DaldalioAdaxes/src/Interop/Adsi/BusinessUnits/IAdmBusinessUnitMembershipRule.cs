/*
 * Dual COM base interface for every membership rule. It exposes the rule's kind as a read-only
 * ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM value and two read-write flags. Its methods feed a builder,
 * test one object, and return a resolved copy along with warnings.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;
    #region Распечатанные интерфейсы


    [Guid("E7FD2685-C4C0-4956-B9F9-CE6944FC7363")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmBusinessUnitMembershipRule 
    {
        ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM Type 
        {
            get;
        }
    
        bool Exclude 
        {
            get;
            set;
        }
    
        bool Disabled 
        {
            get;
            set;
        }

        /// <summary>
        /// IncludeMembers receives the builder from its caller and adds to it through the builder's
        /// Include and Exclude methods.
        /// </summary>
        void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder);
    
        bool IsObjectAffected(
			[In, MarshalAs(UnmanagedType.Interface)]
            IAdmTop obj);
         
        IAdmBusinessUnitMembershipRule ResolveValueReferences(out string[] warningsArg);
    }


    #endregion

}
