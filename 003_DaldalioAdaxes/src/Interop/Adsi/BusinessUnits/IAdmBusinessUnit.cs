/*
 * Dual COM interface for a business unit, built on IAdmTop and IADs. Its membership is defined by
 * an IAdmBusinessUnitMembershipRules collection that is read and written through a get and set
 * pair. Members can then be obtained as an IAdmBusinessUnitMembers list, as GUIDs for a given rule
 * set, or through FindMembers, while IsMember tests a single object.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.Interop.Adsi.Utils;

    #region Распечатанные интерфейсы

    [Guid("1C943732-458B-478a-B3B6-ADB561C9FFFC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmBusinessUnit : IAdmTop, IADs
    {
        string UnitName 
        {
            get;
        }

        string Description 
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// The new modifier redeclares a base-interface member, which gives it a slot in this
        /// interface's own vtable so that callers going through IAdmBusinessUnit bind to it.
        /// </summary>
        new IAdmTop UserToResolveValueReferences 
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [param: In, MarshalAs(UnmanagedType.Interface)]
            set;        
        }
        
        IAdmBusinessUnitMembershipRules GetMembershipRules();

        void SetMembershipRules(
            [In, MarshalAs(UnmanagedType.Interface)]
            IAdmBusinessUnitMembershipRules membershipRules);

        IAdmBusinessUnitMembers Members();

        bool IsMember(
            [In, MarshalAs(UnmanagedType.Interface)]
            IAdmTop member);

        /// <summary>
        /// Unlike GetMembershipRules, this variant takes a resolve flag and returns warnings
        /// through an out array of strings.
        /// </summary>
        IAdmBusinessUnitMembershipRules GetMembershipRulesEx(
            bool resolveValueReferencesArg,
            out string[] warningsArg);

        object[] GetMemberGuids(
            [In, MarshalAs(UnmanagedType.Interface)]
            IAdmBusinessUnitMembershipRules rulesArg);
        
        IAdmColumnSettings GetColumnSettings();

        void SetColumnSettings(
            [In, MarshalAs(UnmanagedType.Interface)]
            IAdmColumnSettings settingsArg);

        /// <summary>
        /// Both FindMembers methods return a bare IUnknown, so the caller must cast it to the
        /// interface it expects. FindMembers2 works from the rule set that is passed in.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object FindMembers();

        [return: MarshalAs(UnmanagedType.IUnknown)]
        object FindMembers2(
            [In, MarshalAs(UnmanagedType.Interface)]
            IAdmBusinessUnitMembershipRules rulesArg);
    }
    #endregion


}
