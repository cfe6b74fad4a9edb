namespace Daldalio.Adaxes.Interop.Adsi.BusinessUnits
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Adds a search over the members of a business unit.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessUnitQueries2 : IAdmBusinessUnitQueries
    {
        /// <summary>
        /// Finds the members of the business unit at the given path.
        /// </summary>
        object FindBusinessUnitMembers(string businessUnitPathArg);
    }
}
