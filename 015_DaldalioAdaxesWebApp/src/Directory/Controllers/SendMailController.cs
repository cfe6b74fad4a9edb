/*
 * Sends an e-mail message to a directory object's mail address through the service settings
 * object. The action validates the request, checks the SendMail restriction and reads the target's
 * mail property. It then tries to take the sender address from the authenticated user before
 * calling SendMail on the well-known service settings object. The OperationResult from that call
 * is returned directly.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	[Route("api/directoryObjects/sendMail")]
	public class SendMailController : DirectoryObjectOperationsController
	{
		private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;
		private readonly IResourceProvider resourceProvider;

		public SendMailController(IDirectoryObjectProvider directoryObjectProvider,
			IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor,
			IAuthenticatedUserInfoProvider authUserInfoProvider,
			IResourceProvider resourceProvider)
			: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{
			if (authUserInfoProvider == null)
				throw new ArgumentNullException("authUserInfoProvider");
			if (resourceProvider == null)
				throw new ArgumentNullException("resourceProvider");
			this.authUserInfoProvider = authUserInfoProvider;
			this.resourceProvider = resourceProvider;
		}

		[HttpPost]
		public async Task<OperationResult> SendMail(SendMailRequest request)
		{
			EnsureThatNotNull(request, "request");
			EnsureOperationIsAllowed(this.ConfigurationRestrictor.SendMail);

			IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
			string toAddress = await directoryObject.GetPropertyValueAsync<string>("mail");
			// A target without an address yields a failed OperationResult, not an exception, and
			// no message is sent.
			if (string.IsNullOrEmpty(toAddress))
				return new OperationResult(new UnwillingToPerformException(resourceProvider.GetString("Directory.ErrorEmailNotSpecified")));

			// Any failure to get the signed-in user or their mail property is swallowed, leaving
			// fromAddress null; the message is still sent, and how a null sender is handled is
			// left to SendMail.
			string fromAddress = null;
			try
			{
				IDirectoryObject authUser = authUserInfoProvider.GetAuthUser();
				fromAddress = await authUser.GetPropertyValueAsync<string>("mail");
			}
			catch (Exception)
			{ }

			IAdaxesServiceSettings adaxesServiceSettings = await DirectoryObjectProvider.GetWellKnownObjectAsync<IAdaxesServiceSettings>(WellKnownDirectoryObject.AdaxesServiceSettings);
			return adaxesServiceSettings.SendMail(fromAddress, toAddress, request.Subject, request.Text);
		}
	}
}
