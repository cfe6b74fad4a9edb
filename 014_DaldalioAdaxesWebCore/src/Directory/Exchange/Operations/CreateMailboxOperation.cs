/*
 * Creates an Exchange mailbox for a directory object and reports the stored alias, email address
 * and mailbox database in the result's extra info. The alias comes from the request, either as a
 * literal or as a value-reference template resolved against the object. It is escaped before
 * creation. After a successful creation the object's properties are read back, so the caller sees
 * the stored values rather than the requested ones.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations
{
    /// <summary>
    /// Performs :ref:`create-mailbox` operation.
    /// </summary>
    [ServiceRegistration]
    public class CreateMailboxOperation : OperationExecution.DirectoryRequestOperation<CreateMailboxRequest>
    {
        /// <summary>
        /// Resolves alias templates against the target object.
        /// </summary>
        private readonly IValueReferenceUtils valueReferenceUtils;
        private readonly IAdmServiceContext serviceContext;
        public CreateMailboxOperation(CreateMailboxRequest request, IValueReferenceUtils valueReferenceUtils, IAdaxesService adaxesService) : base(request)
        {
            this.valueReferenceUtils = valueReferenceUtils;
            // Kept for converting the mailbox database DN into a display name.
            serviceContext = adaxesService.ServiceContext;
        }

        protected override void EnsureOperationIsAllowed()
        {
            EnsureOperationIsAllowed(this.Context.HostAppOperationsSettings.CreateMailbox);
        }

        protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
        {
            var param = this.Request.MailboxParameters;
            string mailNickName;
            // An explicit alias takes precedence; with Alias "jdoe" any AliasTemplate is ignored.
            if (!string.IsNullOrEmpty(param.Alias))
            {
                mailNickName = param.Alias;
            }
            else
            {
                // Neither an alias nor a template was given, so the request fails with 400 Bad
                // Request and a localized message.
                if (string.IsNullOrEmpty(param.AliasTemplate))
                {
                    //MailNickName not resolved:
                    throw new WebApiException(
                        this.Context.Resources.GetString("Directory.InvalidExchangeAliasEmpty_Srv"),
                        HttpStatusCode.BadRequest);
                }

                // ThrowIfEmptyResult makes a template that resolves to nothing throw, instead of
                // producing an empty alias.
                mailNickName = valueReferenceUtils.Resolve(param.AliasTemplate, obj,
                    "mailNickname", ResolveValueReferenceOptions.ThrowIfEmptyResult);
            }

            // Both literal and resolved aliases go through the same escaping before reaching
            // CreateMailbox.
            mailNickName = AdmValueReferenceUtils.Instance.Escape(mailNickName);
            var result = await obj.As<IExchangeMailboxOps>().CreateMailbox(mailNickName, param.MailboxStorage);
            // Failed results are returned as they are, without the read-back extra info.
            if (result.ResultType != OperationResultType.Success)
                return result;

            string[] properties = { "mailNickname", "mail", "homeMDB" };
            var directoryPropertyCollection = await obj.GetPropertiesAsync(properties);

            directoryPropertyCollection.TryGetFirstValue("mailNickname", out string resultMailNickname);
            // Falls back to the alias that was sent when the directory returns no mailNickname.
            if (string.IsNullOrEmpty(resultMailNickname)) 
                resultMailNickname = mailNickName;
            
            directoryPropertyCollection.TryGetFirstValue("mail", out string resultMailAddr);
            
            string usedMailboxDatabaseDisplayName = null;
            // homeMDB holds a DN; it becomes a display name only when present and non-empty,
            // otherwise the reported value stays null.
            if (directoryPropertyCollection.TryGetFirstValue("homeMDB", out string usedMailboxDatabase) && !string.IsNullOrEmpty(usedMailboxDatabase))
                usedMailboxDatabaseDisplayName = BuildUsedMailboxDatabaseDisplayName(new DN(usedMailboxDatabase));
            
            // Keys match the attribute names read above; "mail" is null when the address was not
            // found.
            result.ExtraInfo["mailNickname"] = resultMailNickname;
            result.ExtraInfo["mail"] = resultMailAddr;
            result.ExtraInfo["homeMDB"] = usedMailboxDatabaseDisplayName;
            return result;
        }

        private string BuildUsedMailboxDatabaseDisplayName(DN actualDatabaseDN)
        {
            if (actualDatabaseDN == null)
                return null;
            return DisplayNameBuilder.GetNameOnly(actualDatabaseDN, serviceContext);
        }
    }
}
