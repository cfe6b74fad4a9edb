using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Approval Request Action on Directory
    /// </summary>
    [ComVisible(true)]
    [Guid("952D28AB-0248-4c97-B580-F24B3B4E11FE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRequestApprovalAction : IAdmApprovalRequestInfoAction
    {
        /// <summary>
        /// Gets or sets the approvalrequest to which this action will be subscribed.
        /// </summary>
        IAdmApprovalRequest ApprovalRequest { get; set; }

        /// <summary>
        /// The description of the operation being approved
        /// </summary>
        string DescriptionOfOperationToApprove { get; set; }

        /// <summary>
        /// The description of the operation being approved
        /// that is serialized in xml 
        /// </summary>
        string DescriptionOfOperationToApproveXml { get; set; }
    }

}
