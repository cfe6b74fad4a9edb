using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
    /// <summary>
    /// An object type a criteria can select.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCriteriaObjectType
    {
        string Name { get; }

        Guid Guid { get; }

        string DisplayName { get; }

        DirectoryTypes DirectoryType { get; }
    }
}
