using System.Collections;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    ///  Support operations on approvers(Groups)
    /// </summary>
    [ComVisible(true)]
    [Guid("F9612B6E-BEDE-4186-A524-675110060F9B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApproverGroups : IEnumerable
    {
        /// <summary>
        /// The number of approvers
        /// </summary>
        int Count { get;}

        /// <summary>
        /// Adds approver groups
        /// </summary>
        /// <param name="groupArg">approver group to add</param>
        void Add(IAdmGroup groupArg);

        /// <summary>
        /// Removes all the appprover groups
        /// </summary>
        void Clear();

        /// <summary>
        /// Removes an existing approver group
        /// </summary>
        /// <param name="groupArg">approver group to remove</param>
        void Remove(IAdmGroup groupArg);

        /// <summary>
        /// Returns an approver with a specified index
        /// </summary>
        /// <param name="index">Index of row</param>
        IAdmGroup GetObject(int index);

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
