using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Support operations on approvers
    /// </summary>
    [ComVisible(true)]
    [Guid("8BE0594C-79C3-4b03-9CB4-B7C26B416E13")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApproverTrustees : IEnumerable
    {
        /// <summary>
        /// The number of approvers
        /// </summary>
        int Count { get;}

        /// <summary>
        /// Adds approvers
        /// </summary>
        /// <param name="obj">approver to add</param>
        void Add(IAdmTop obj);

        /// <summary>
        /// Removes all the appprovers
        /// </summary>
        void Clear();

        /// <summary>
        /// Removes an existing approvers
        /// </summary>
        /// <param name="obj">approver to remove</param>
        void Remove(IAdmTop obj);

        /// <summary>
        /// Returns an approver with a specified index
        /// </summary>
        /// <param name="index">Index of row</param>
        IAdmTop GetObject(int index);

        /// <summary>
        /// Returns an approver with a specified index
        /// </summary>
        /// <param name="index">Index of row</param>
        object GetObjectGuid(int index);

        /// <summary>
        /// True if obj is one of the approvers from this collection, false otherwise.
        /// </summary>
        bool IsApprover(IAdmTop obj);
    }
}
