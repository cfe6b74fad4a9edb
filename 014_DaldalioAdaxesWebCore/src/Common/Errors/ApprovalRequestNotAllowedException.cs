using System;


namespace Daldalio.Adaxes.Web.Core.Common.Errors
{
	/// <summary>
	/// Represetns a error, that indicates an approval request creation attemt, while the request creation is not allowed for the session account.
	/// </summary>
	[Serializable]
	public class ApprovalRequestNotAllowedException : ApiBaseException
	{
		/// <summary>
		/// Creates a new instance of the <see cref="ApprovalRequestNotAllowedException"/> class.
		/// </summary>
		public ApprovalRequestNotAllowedException()
			: base()
		{
		}
		/// <summary>
		/// Creates a new instance of the <see cref="ApprovalRequestNotAllowedException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		public ApprovalRequestNotAllowedException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ApprovalRequestNotAllowedException"/> class.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">Inner exception.</param>
		public ApprovalRequestNotAllowedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ApprovalRequestNotAllowedException"/> class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected ApprovalRequestNotAllowedException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		#region ApiBaseException Members

		/// <summary>
		/// Error code. Used to identify a type of error on the client side.
		/// </summary>
		protected override string Code
		{
			// Clients identify this error by this exact string, so renaming it breaks their
			// handling. It is a constant, so every instance reports the same code whatever its
			// message or inner exception.
			get { return "approvalRequestsAreNotAllowed"; }
		}

		#endregion
	}
}
