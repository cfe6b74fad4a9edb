using System.Collections;
using System.Runtime.InteropServices;
namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Support operations on approvers
    /// </summary>
    [ComVisible(true)]
    [Guid("402EEB52-B275-439f-8BB4-D27B6F51C48C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApprovers : IEnumerable
    {
        /// <summary>
        /// The number of approvers
        /// </summary>
        int Count { get;}
        /// <summary>
        /// Returns an approver with a specified index
        /// </summary>
        /// <param name="index">Index of row</param>
        IAdmTop GetObject(int index);
    }
}
