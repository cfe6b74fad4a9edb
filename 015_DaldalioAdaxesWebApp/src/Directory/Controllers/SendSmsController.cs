/*
 * Sends a text message to a directory object and reports problems with its mobile number. SendSms
 * rejects a null request or empty text, then checks the SendSms restriction, loads the object and
 * hands a SendSmsOperation to the executor. GetMobileNumberValidationError loads the object and
 * returns the string from its ISendSmsOps view.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	[Route("api/directoryObjects/sendSms")]
	public class SendSmsController : DirectoryObjectOperationsController
	{
		public SendSmsController(
			IDirectoryObjectProvider directoryObjectProvider,
			IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor)
			: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{ }

		[HttpPost]
		public async Task<OperationResult> SendSms(SendSmsRequest request)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			// Empty text is refused with HTTP 400 before the restriction is checked or the
			// directory is read, so this error is reported even to callers who may not send SMS.
			if (request.Text.IsEmpty())
				throw new WebApiException(Strings.ErrorSmsTextIsEmpty, HttpStatusCode.BadRequest);

			EnsureOperationIsAllowed(this.ConfigurationRestrictor.SendSms);

			IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
			SendSmsOperation operation = new SendSmsOperation(directoryObject, request.Text);
			OperationResult result = await OperationExecutor.ExecuteOperationAsync(operation);
			return result;
		}

		[HttpGet]
		public async Task<string> GetMobileNumberValidationError(DirectoryObjectKey directoryObject)
		{
			EnsureThatNotNull(directoryObject, nameof(directoryObject));

			IDirectoryObject directoryObj = await GetDirectoryObjectAsync(directoryObject);
			ISendSmsOps operations = directoryObj.As<ISendSmsOps>();
			return operations.GetMobileNumberValidationError();
		}
	}
}
