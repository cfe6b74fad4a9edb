/*
 * Sends an email to a directory object. It first uses the object's own mail operations. If the
 * object does not support them, it reads its "mail" address and sends through the service settings
 * object instead.
 */
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class SendMailOperation(SendMailRequest request)
	: DirectoryRequestOperation<SendMailRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.SendMail);
	}

	protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		try
		{
			return await obj.As<ISendMailOps>().SendMailAsync(Request.Subject, Request.Text, false);
		}
		catch (InappropriateDirectoryObjectException)
		{
			var toAddress = obj.GetPropertyValue<string>("mail");
			// A missing or empty address is returned as an UnwillingToPerformException result
			// rather than thrown.
			if (string.IsNullOrEmpty(toAddress))
			{
				return new(new UnwillingToPerformException(Context.Resources.GetString("Directory.ErrorEmailNotSpecified_Srv")));
			}

			var adaxesService = await Context.DirectoryObjectProvider
				.GetWellKnownObjectAsync<IAdaxesServiceSettings>(WellKnownDirectoryObject.ServiceSettings);
			// The fallback send is synchronous, and success is reported once it returns.
			adaxesService.SendMail(null, toAddress, Request.Subject, Request.Text);
			return OperationResult.Success;
		}
	}
}
