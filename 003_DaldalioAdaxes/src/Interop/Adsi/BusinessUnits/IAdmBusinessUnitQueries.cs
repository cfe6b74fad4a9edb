namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Queries on the members of business units.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessUnitQueries : IAdmTop
    {
        /// <summary>
        /// Returns the GUIDs of the members of the business unit at the given path.
        /// </summary>
        Guid[] GetBusinessUnitMembers(string businessUnitPathArg);
    }
}
