/*
 * Serves the web API for Exchange mailbox actions on one directory object: creating, deleting,
 * moving and converting mailboxes, reading which databases hold a mailbox, picking and recording
 * the next mailbox database, and building default unified messaging settings. Each endpoint
 * rejects a null request, checks the matching restrictor when the action changes the directory,
 * and loads the object through the base class. Changes are wrapped in an operation object and run
 * by the shared operation executor, while reads query the object directly. Both database endpoints
 * use the effective homeMDB property pattern when the request carries no selection parameters, so
 * they follow the same selection rules.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api.Exchange;
using Daldalio.Adaxes.Web.App.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
    [Route("api/directoryObjects/exchange/mailbox")]
	public class MailboxController : ExchangeController
	{
		readonly IExchangeQueries exchangeQueries;
		readonly IEffectivePropertyPatternProvider effectivePropertyPatternProvider;
		readonly IValueReferenceUtils valueReferenceUtils;
		readonly IResourceProvider resourceProvider;
		/// <summary>
		/// Taken from the service once, at construction, and passed only to mailbox creation.
		/// </summary>
		readonly IAdmServiceContext serviceContext;

		public MailboxController(
			IDirectoryObjectProvider directoryObjectProvider,
			IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor,
			IExchangeQueries exchangeQueries,
			IEffectivePropertyPatternProvider effectivePropertyPatternProvider,
			IValueReferenceUtils valueReferenceUtils,
			IResourceProvider resourceProvider,
			IAdaxesService adaxesService)
			: base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{
			ExceptionHelper.ThrowIfNull(exchangeQueries, "exchangeQueries");
			ExceptionHelper.ThrowIfNull(effectivePropertyPatternProvider, "effectivePropertyPatternProvider");
			ExceptionHelper.ThrowIfNull(valueReferenceUtils, "valueReferenceUtils");
			ExceptionHelper.ThrowIfNull(resourceProvider, "resourceProvider");
			ExceptionHelper.ThrowIfNull(adaxesService,"adaxesService");
			this.exchangeQueries = exchangeQueries;
			this.effectivePropertyPatternProvider = effectivePropertyPatternProvider;
			this.valueReferenceUtils = valueReferenceUtils;
			this.resourceProvider = resourceProvider;
			// Only the service context is kept, not the service itself.
			serviceContext = adaxesService.ServiceContext;
		}

        [HttpPost]
		public async Task<OperationResult> CreateMailbox(CreateMailboxRequest request)
		{
			EnsureThatNotNull(request, "request");

			EnsureOperationIsAllowed(ConfigurationRestrictor.CreateMailbox);

			var dirObj = await GetDirectoryObjectAsync(request.DirectoryObject);

			// An explicit alias wins. Otherwise the alias template is resolved against the object
			// as the mailNickname value. If both are empty, the request fails with 400 Bad
			// Request.
			string alias;
			if (!string.IsNullOrEmpty(request.MailboxParameters.Alias))
			{
				alias = request.MailboxParameters.Alias;
			}
			else
			{
				if (string.IsNullOrEmpty(request.MailboxParameters.AliasTemplate))
				{
					throw new WebApiException(
						resourceProvider.GetString("Directory.InvalidExchangeAliasEmpty"),
						HttpStatusCode.BadRequest);
				}
				alias = valueReferenceUtils.Resolve(request.MailboxParameters.AliasTemplate, dirObj, "mailNickname", ResolveValueReferenceOptions.Close);
			}

			// Escaping is applied to both paths, so an explicit alias and a resolved one reach the
			// operation in the same form.
			alias = AdmValueReferenceUtils.Instance.Escape(alias);

		    var operation = new CreateExchangeMailboxOperation(
		        dirObj, alias, request.MailboxParameters.MailboxStorage, serviceContext);
		    var res = await OperationExecutor.ExecuteOperationAsync(operation);

		    return res;
		}

        [HttpDelete]
		public async Task<OperationResult> DeleteMailbox(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, "directoryObject");

			EnsureOperationIsAllowed(ConfigurationRestrictor.DeleteMailbox);

			var dirObj = await GetDirectoryObjectAsync(directoryObject);
            // Deletion, move and conversion all act through the object's mailbox-operations view
            // instead of the raw object.
            var provider = GetExchangeMailboxOps(dirObj);

            var operation = new DeleteExchangeMailboxOperation(provider);
            return await OperationExecutor.ExecuteOperationAsync(operation);
        }

        [HttpPost("moveRequest")]
		public async Task<OperationResult> CreateMoveMailboxRequest(MoveMailboxRequest request)
		{
			EnsureThatNotNull(request, "request");

			EnsureOperationIsAllowed(ConfigurationRestrictor.MoveMailbox);

			var dirObj = await GetDirectoryObjectAsync(request.DirectoryObject);
            var provider = GetExchangeMailboxOps(dirObj);

			// The move parameters are passed through unchanged; this endpoint does no checks on
			// them.
			var operation = new CreateMoveMailboxRequestOperation(provider, request.MoveMailboxParameters);
			var res = await OperationExecutor.ExecuteOperationAsync(operation);

			return res;
		}

        [HttpGet("storageInfo")]
		public async Task<ExchangeMailboxStorages> GetStorages(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, "directoryObject");

			var dirObj = await GetDirectoryObjectAsync(directoryObject);
            // Storage info only makes sense for a mailbox, so an object without one is rejected
            // with InappropriateDirectoryObjectException.
            var mbxOps = dirObj.As<IExchangeRecipientOps>();
			if (!mbxOps.HasMailbox)
			{
				throw new InappropriateDirectoryObjectException(resourceProvider.GetString("Directory.UserHasNoMailbox"));
			}

			// An on-premises mailbox reports its own database links. A remote one is resolved
			// through its linked mailbox key first. Any other location falls through to an empty
			// result.
			switch (mbxOps.RecipientLocation)
            {
            	case ExchangeRecipientLocation.OnPremises:
            		return await GetMailboxStorages(dirObj);

            	case ExchangeRecipientLocation.Remote:
					var linkedMbxKey = (await mbxOps.GetPropertiesAsync()).GetLinkedMailboxKey();
					try
					{
            			var linkedDirObj = await DirectoryObjectProvider.GetObjectAsync(linkedMbxKey);
            			return await GetMailboxStorages(linkedDirObj);
					}
					catch (DirectoryObjectNotFoundException)
					{
						return new ExchangeMailboxStorages(null, null);
					}
            }

            return new ExchangeMailboxStorages(null, null);
		}

        [HttpPost("getNextDatabase")]
		public async Task<MailboxDatabaseDto> GetNextMailboxStorageDatabase(GetNextMailboxStorageDatabaseRequest request)
		{
			EnsureThatNotNull(request, "request");

			var topWrapper = await GetDirectoryObjectAsync(request.DirectoryObject);
            // Parameters from the request take priority over the property pattern.
            var selectDBParams = request.Parameters;

                //default values if there is no param for selecting
                if (selectDBParams == null)
                {
                    // Without request parameters, the selection type and allowed list come from
                    // the homeMDB property pattern. If there is no such pattern, the endpoint
                    // returns null.
                    var propritem = await GetMailboxStoragePropertyPattern(topWrapper);
                    if (propritem != null)
                    {
                        selectDBParams = new SelectMailboxDatabaseParams()
                        {
                            SelectionType = propritem.SelectionType,
                            AllowedDatabases = propritem.AllowedDatabases
                        };
                    }
                }

            if (selectDBParams != null)
			{
                    try
                    {
                        return await exchangeQueries.GetNextMailboxStorageDatabase(selectDBParams.SelectionType, selectDBParams.AllowedDatabases, topWrapper);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
			}
			return null;
		}

        [HttpPost("notifyDatabaseIsUsed")]
		public async Task NotifyMailboxDatabaseIsUsed([FromBody]NotifyMailboxDatabaseIsUsedRequest request)
		{
			EnsureThatNotNull(request, "request");

			var admTop = await GetDirectoryObjectAsync(request.DirectoryObject);
            var selectDBParams = request.SelectParams;
            // Uses the same fallback as GetNextMailboxStorageDatabase. With no parameters and no
            // pattern there is nothing to record, so it returns early.
            if (selectDBParams == null)
                {
                    var propritem = await GetMailboxStoragePropertyPattern(admTop);
                    if (propritem == null)
                    {
                        return;
                    }
                    else
                    {
                        selectDBParams = new SelectMailboxDatabaseParams()
                        {
                            SelectionType = propritem.SelectionType,
                            AllowedDatabases = propritem.AllowedDatabases
                        };
                    }
                }

            // Random selection keeps no usage state, so nothing is recorded for it.
            if (selectDBParams.SelectionType == MailboxDatabaseSelectionType.RandomFromList)
            {
                return ;
            }

            // The database object is loaded only after the early returns, so it is never fetched
            // when no notification follows.
            var selectedDatabase = await DirectoryObjectProvider.GetObjectAsync(request.Database);
            exchangeQueries.NotifyMailBoxStorageDataBaseIsUsed(selectDBParams.SelectionType, selectDBParams.AllowedDatabases, admTop, selectedDatabase);
        }

        [HttpPost("convert")]
		public async Task<OperationResult> ConvertMailbox(ConvertMailboxRequest request)
		{
			EnsureThatNotNull(request, "request");

			EnsureOperationIsAllowed(ConfigurationRestrictor.ConvertMailbox);
			// Beyond the general permission, the specific target type must also be allowed. A
			// permitted conversion to a forbidden type is still refused.
			if (!ConfigurationRestrictor.ConvertMailbox.IsAllowedType(request.ConvertTo))
			{
				throw Utils.ErrorUtils.CreateActionNotAllowedException();
			}
			
            var dirObj = await GetDirectoryObjectAsync(request.DirectoryObject);
            var provider = GetExchangeMailboxOps(dirObj);

            var operation = new ConvertMailboxOperation(request.ConvertTo, provider);
            var res = await OperationExecutor.ExecuteOperationAsync(operation);
            return res;
        }

        [HttpGet("enableUmFeatureDefaultSettings")]
        public async Task<EnableUmFeatureDefaultSettings> GetEnableUmFeatureDefaultSettings(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, "directoryObject");

            var dirObj = await GetDirectoryObjectAsync(directoryObject);
            // Only these two properties are requested, which keeps the DTO small.
            var selProps = new[] { "mail", "telephoneNumber"};
            var dirObjDto = await dirObj.ToDtoAsync(new CreateDirectoryObjectDtoParameters(selProps, null, null));

            string defAddress = null;
            if (dirObjDto.Properties.TryGetFirstValue("mail", out object mail))
            {
                defAddress = (string)mail;
            }
            
            string defPhone = null;
            if (dirObjDto.Properties.TryGetFirstValue("telephoneNumber", out object phone))
            {
                // The phone is reduced to digits, for example "+1 (555) 010-2000" becomes
                // "15550102000".
                defPhone = TrimTelephoneNumber((string)phone);
            }

            return new EnableUmFeatureDefaultSettings(defAddress, defPhone);
        }

        private async Task<MailboxDatabasePropertyPatternItemDto> GetMailboxStoragePropertyPattern(IDirectoryObject directoryObject)
        {
            var ppValues = await effectivePropertyPatternProvider.GetEffectivePropertyPatternItemAsync(directoryObject, "homeMDB");
            // Returns null when no pattern applies or when the merged item is not a
            // mailbox-database pattern item.
            return ppValues?.MergedItem as MailboxDatabasePropertyPatternItemDto;
        }

        static IExchangeMailboxOps GetExchangeMailboxOps(IDirectoryObject directoryObject)
        {
            return directoryObject.As<IExchangeMailboxOps>();
        }

        /// <summary>
        /// Returns null for a database that cannot be found, so a dangling link gives an empty
        /// field instead of failing the whole storage request.
        /// </summary>
        async Task<MailboxDatabaseDto> GetDatabase(DirectoryObjectKey key)
        {
			IExchangeStorageDatabase mailboxDatabase;
			try
			{
				mailboxDatabase = await DirectoryObjectProvider.GetObjectAsync<IExchangeStorageDatabase>(key);
			}
			catch (DirectoryObjectNotFoundException)
			{
				return null;
			}
			return mailboxDatabase.ToDatabaseDto();
		}

		async Task<ExchangeMailboxStorages> GetMailboxStorages(IDirectoryObject obj)
		{
			var properties = await obj.GetPropertiesAsync(
				new[] { "homeMDB", "msExchArchiveDatabaseLink" });

			MailboxDatabaseDto primaryDatabase = null;
			// Each link is optional. A missing primary or archive link leaves that field null.
			if (properties.TryGetFirstValue<DNDirectoryObjectKey>("homeMDB", out var primaryKey))
			{
				primaryDatabase = await GetDatabase(primaryKey);
			}
			
			MailboxDatabaseDto archiveDatabase = null;
			if (properties.TryGetFirstValue<DNDirectoryObjectKey>("msExchArchiveDatabaseLink", out var archiveKey))
			{
				archiveDatabase = await GetDatabase(archiveKey);
			}

			return new ExchangeMailboxStorages(primaryDatabase, archiveDatabase);
		}

        /// <summary>
        /// Keeps only characters for which char.IsDigit is true, which includes non-ASCII decimal
        /// digits. A null or empty input, or one with no digits, gives string.Empty.
        /// </summary>
        static string TrimTelephoneNumber(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return string.Empty;
            }

            var strBuilder = new System.Text.StringBuilder();

            foreach (char ch in phoneNumber)
            {
                if (char.IsDigit(ch))
                {
                    strBuilder.Append(ch);
                }
            }

            if (strBuilder.Length == 0)
            {
                return string.Empty;
            }

            return strBuilder.ToString();
        }
    }
}
