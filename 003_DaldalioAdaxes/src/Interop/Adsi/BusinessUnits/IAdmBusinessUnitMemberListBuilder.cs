/*
 * Dual COM interface that gathers objects into a member list. Include adds an object's GUID bytes
 * together with its path, and Exclude takes only the GUID bytes. The collected result is read back
 * either as GUIDs or as an IAdmBusinessUnitMembers list.
 */
namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("B73394CE-D163-4bbd-AB9C-7BA39F11A55F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IAdmBusinessUnitMemberListBuilder 
    {

        void Include(
            [In]
            byte[] guidBytes,
            [In, MarshalAs(UnmanagedType.BStr)]
            string path);


        void Exclude(
            [In]
            byte[] guidBytes);


        object[] BuildMemberGuids();
        
        
        IAdmBusinessUnitMembers BuildMembers();
    }
}
