/*
 * Sends an SMS through a directory object's SMS operations once the host app allows it and the
 * text is not empty.
 */
using System.Net;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class SendSmsOperation(SendSmsRequest request)
	: DirectoryRequestOperation<SendSmsRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.SendSms);
	}

	protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		ArgumentNullException.ThrowIfNull(obj);

		// Null or empty text is rejected with 400 Bad Request before the object is asked to send
		// anything.
		if (string.IsNullOrEmpty(Request.Text))
		{
			throw new WebApiException(Strings.ErrorSmsTextIsEmpty, HttpStatusCode.BadRequest);
		}

		return obj.As<ISendSmsOps>().SendSmsAsync(Request.Text);
	}
}
