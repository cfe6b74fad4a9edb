using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Represents the user object (with Adaxes extensions).
	/// </summary>
	[ComVisible( true )]
	[CLSCompliant( false )]
	[Guid( "25F7D494-17AB-4336-8000-A22F9FE0C857" )]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	public interface IAdmUser2 : IAdmUser
	{
        /// <summary>
        ///   Retrieves requests for approval.
        /// </summary>
        /// <param name="requestStateArg">One of the <see cref="ADM_APPROVALSTATE_ENUM"/> values representing request state which is used to filter the list of requests.</param>
        /// <param name="dateFromArg">The minimal allowable date.</param>
        /// <param name="dateToArg">The maximal allowable date.</param>
        /// <returns>The dispatch interface of the <see cref="IAdmCollection"/> interface.</returns>
        object GetRequestsForApproval2(
            [In] ADM_APPROVALSTATE_ENUM requestStateArg, 
            DateTime dateFromArg, 
            DateTime dateToArg);

        /// <summary>
        /// Retrieves approvals.
        /// </summary>
        /// <param name="requestStateArg">One of the <see cref="ADM_APPROVALSTATE_ENUM"/> values representing request state which is used to filter the list of approvals.</param>
        /// <param name="dateFromArg">The minimal allowable date.</param>
        /// <param name="dateToArg">The maximal allowable date.</param>
        /// <returns>The dispatch interface of the <see cref="IAdmCollection"/> interface.</returns>
        object GetApprovals2(
            [In] ADM_APPROVALSTATE_ENUM requestStateArg,
            DateTime dateFromArg,
            DateTime dateToArg);

		/// <summary>
		///   Pings the COM object.
		/// </summary>
		/// <remarks>
		///   This method does nothing.
		/// </remarks>
		void PingIAdmUser2();
	}
}
