/*
 * Error for an approval request that was already processed; it keeps the processing status so
 * ToDto can send it to the client along with the message and code.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;


namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
	public class ApprovalRequestAlreadyProcessedException : ApiBaseException
	{
		public ApprovalRequestProcessStatusDto Status { get; }

		
		internal ApprovalRequestAlreadyProcessedException(string message, ApprovalRequestProcessStatusDto status)
			: base(message)
		{
			Status = status;
		}


		protected override string Code => "alreadyProcessed";


		/// <summary>
		/// Returns the specialized DTO subtype rather than a plain ErrorDto, so the status reaches
		/// the client.
		/// </summary>
		public override ErrorDto ToDto()
		{
			var dto = new ApprovalRequestAlreadyProcessedErrorDto();
			dto.Message = this.Message;
			dto.Code = Code;
			dto.Status = Status;
			return dto;
		}
	}
}
