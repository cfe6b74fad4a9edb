using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
    /// <summary>
    /// The base of the items a criteria is built of.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmCriteriaItem
    {
        CriteriaItemType ItemType { get; }

        IAdmCriteriaItem Clone();
    }
}
