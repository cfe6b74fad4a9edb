using System.Globalization;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
	/// <summary>
	/// Operation that removes a mailbox export request. Only the target and the request name are
	/// needed, and both are handled by the base class.
	/// </summary>
	internal class DeleteMailboxExportRequestOperation : MailboxExportBaseOperation
	{
		/// <summary>
		/// Initializes a new instance of DeleteMailboxExportRequestOperation class.
		/// </summary>
		/// <param name="targetObject">Target object on which operation is applied.</param>
		/// <param name="requestId">Unique name for the export request.</param>
		public DeleteMailboxExportRequestOperation(IAdmObject targetObject, string requestId)
			: base(targetObject, requestId)
		{
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.DeleteExportMailboxRequestPresentCapitalizedTemplate, BuildTargetObjectDisplayName());
		}
	}
}
