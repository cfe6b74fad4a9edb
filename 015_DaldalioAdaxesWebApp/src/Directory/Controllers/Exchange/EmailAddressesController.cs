/*
 * Exposes web API actions that turn a directory object's Exchange e-mail address off or on. Delete
 * loads the object and gets its Exchange recipient operations from the base controller. It then
 * runs a mail-disable operation only if the object is mail-enabled. Establish builds an alias and
 * a primary address, each from an explicit value or from a template resolved against the object,
 * and runs a mail-enable operation with them. Both actions check their input and the configuration
 * restriction before reading the directory, and both return the executor's result unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api.Exchange;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	[Route("api/directoryObjects/exchange/emailAddresses")]
	public class EmailAddressesController : ExchangeController
	{
		private readonly IValueReferenceUtils valueReferenceUtils;
		private readonly IDirectorySchemaOps schemaOps;
		private readonly IResourceProvider resourceProvider;

		public EmailAddressesController(
			IDirectoryObjectProvider directoryObjectProvider,
			IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor,
			IValueReferenceUtils valueReferenceUtils,
			IDirectorySchemaOps schemaOps,
			IResourceProvider resourceProvider)
			: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{
			if (valueReferenceUtils == null)
				throw new ArgumentNullException("valueReferenceUtils");
			if (schemaOps == null)
				throw new ArgumentNullException("schemaOps");
			if (resourceProvider == null)
				throw new ArgumentNullException("resourceProvider");
			this.valueReferenceUtils = valueReferenceUtils;
			this.schemaOps = schemaOps;
			this.resourceProvider = resourceProvider;
		}

		[HttpDelete]
		public async Task<OperationResult> Delete(DirectoryObjectKey directoryObject)
		{
			EnsureThatNotNull(directoryObject, "directoryObject");

			// The restriction is checked before the object is loaded, so a disallowed call never
			// reads the directory.
			EnsureOperationIsAllowed(this.ConfigurationRestrictor.DeleteEmailAddress);

			IDirectoryObject directoryObj = await GetDirectoryObjectAsync(directoryObject);
			IExchangeRecipientOps exchangeRecipientOps = GetExchangeRecipientOps(directoryObj);
			// An object without e-mail gets a failed OperationResult rather than an exception, so
			// the client receives the error in the normal result shape instead of as an HTTP
			// error.
			if (!exchangeRecipientOps.IsMailEnabled)
			{
				string errMessage = string.Format(CultureInfo.CurrentCulture, Strings.ErrorDoesNotHaveEmailAddress_srv, directoryObj.BuildDisplayName(true));
				return new OperationResult(new Adsi.Exceptions.UnwillingToPerformException(errMessage));
			}
			MailDisableOperation operation = new MailDisableOperation(exchangeRecipientOps);
			OperationResult result = await this.OperationExecutor.ExecuteOperationAsync(operation);

			return result;
		}

		[HttpPost]
		public async Task<OperationResult> Establish(EstablishEmailAddressRequest request)
		{
			EnsureThatNotNull(request, "request");

			EnsureOperationIsAllowed(this.ConfigurationRestrictor.EnableEmailAddress);

			IDirectoryObject directoryObject = await GetDirectoryObjectAsync(request.DirectoryObject);
			string alias;
			if (!string.IsNullOrEmpty(request.MailboxEnableParameters.Alias))
			{
				// An explicit alias takes priority over the template; it is escaped by the
				// value-reference utilities instead of being resolved against the object.
				alias = AdmValueReferenceUtils.Instance.Escape(request.MailboxEnableParameters.Alias);
			}
			else
			{
				// Otherwise the alias template is resolved for the mailNickname property, with
				// auxiliary references left unresolved; the result is passed on even if it is
				// empty.
				alias = valueReferenceUtils.Resolve(
					request.MailboxEnableParameters.AliasTemplate, 
					directoryObject, 
					"mailNickname", 
					ResolveValueReferenceOptions.DoNotResolveAuxiliary);
			}
			
			// Stays null when neither an address nor a template is given, and that null goes into
			// the mail-enable parameters.
			string mailAddress = null;
			if (!string.IsNullOrEmpty(request.MailboxEnableParameters.MailAddress))
			{
				mailAddress = AdmValueReferenceUtils.Instance.Escape(request.MailboxEnableParameters.MailAddress);
			}
			else if (!string.IsNullOrEmpty(request.MailboxEnableParameters.MailAddressTemplate))
			{
				mailAddress = valueReferenceUtils.Resolve(request.MailboxEnableParameters.MailAddressTemplate, directoryObject, "mail");
				// Unlike the alias, an address template that resolves to null or empty is rejected
				// with HTTP 400.
				if (string.IsNullOrEmpty(mailAddress))
				{
					string message;
					const string EmailAddressVariableName = "%mail%";
					// Compared case-insensitively: for a template of "%mail%" the message names
					// the object's mail attribute by its display name for the object's class; any
					// other template is quoted in a generic empty-result message.
					if (StringComparer.OrdinalIgnoreCase.Equals(
						request.MailboxEnableParameters.MailAddressTemplate, EmailAddressVariableName))
					{
						string emailAddress = schemaOps.GetAttributeDisplayName("mail", directoryObject.Class);
						message = string.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorFailedGetEmailAddressTemplate,
							emailAddress);
					}
					else
					{
						message = string.Format(
							CultureInfo.CurrentCulture,
							resourceProvider.GetString("Directory.ErrorResolvingValRefsIsEmptyTemplate_Srv"),
							request.MailboxEnableParameters.MailAddressTemplate);
					}
					
					throw new WebApiException(message, HttpStatusCode.BadRequest);
				}
			}

			ExchangeMailEnableParameters parameters = new ExchangeMailEnableParameters(
				alias,
				mailAddress,
				request.MailboxEnableParameters.MailAddressType,
				request.MailboxEnableParameters.AdministrativeGroupPath);

			MailEnableOperation operation = new MailEnableOperation(directoryObject, parameters);
			OperationResult result = await this.OperationExecutor.ExecuteOperationAsync(operation);

			return result;
		}
	}
}
