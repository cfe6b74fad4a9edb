/*
 * Mail-enables one directory object. It works out the alias and, optionally, the address from the
 * request, has the recipient's Exchange operations enable mail, then reads mailNickname and mail
 * back into the result's ExtraInfo. Each value comes either as literal text, which is escaped, or
 * as a template resolved against the object itself; the alias must come from one of the two.
 * EnsureOperationIsAllowed ties the operation to the host application's EnableEmailAddress
 * setting.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations
{
    /// <summary>
    /// Establishes an email address for a recipient, then reports its stored nickname and address
    /// in ExtraInfo.
    /// </summary>
    [ServiceRegistration]
    public class MailEnableOperation : OperationExecution.DirectoryRequestOperation<EnableEmailAddressRequest>
    {
        /// <summary>
        /// Resolves the alias and address templates against the target object.
        /// </summary>
        private readonly IValueReferenceUtils valueReferenceUtils;

        public MailEnableOperation(EnableEmailAddressRequest request, IValueReferenceUtils valueReferenceUtils) : base(request)
        {
            this.valueReferenceUtils = valueReferenceUtils;
        }

        protected override void EnsureOperationIsAllowed()
        {
            EnsureOperationIsAllowed(this.Context.HostAppOperationsSettings.EnableEmailAddress);
        }

        protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj);
            var param = this.Request.MailEnableParameters;

            // An explicit alias wins over the template and is escaped so it is stored as literal
            // text.
            string alias;
            if (!string.IsNullOrEmpty(param.Alias))
            {
                alias = AdmValueReferenceUtils.Instance.Escape(param.Alias);
            }
            else
            {
                // When neither an alias nor a template is given, the request is rejected with 400
                // Bad Request before anything is sent to Exchange.
                if (string.IsNullOrEmpty(param.AliasTemplate))
                {
                    throw new WebApiException(
                        this.Context.Resources.GetString("Directory.InvalidExchangeAliasEmpty_Srv"),
                        HttpStatusCode.BadRequest);
                }

                // The template is resolved as the mailNickname value of obj, with the
                // ThrowIfEmptyResult option; the address template below uses the same option.
                alias = valueReferenceUtils.Resolve(param.AliasTemplate, obj, "mailNickname",
                    ResolveValueReferenceOptions.ThrowIfEmptyResult);
            }

            // The address stays null when neither an address nor a template is given.
            string mailAddress = null;
            if (!string.IsNullOrEmpty(param.MailAddress))
            {
                mailAddress = AdmValueReferenceUtils.Instance.Escape(param.MailAddress);
            }
            else if (!string.IsNullOrEmpty(param.MailAddressTemplate))
            {
                mailAddress = valueReferenceUtils.Resolve(param.MailAddressTemplate, obj, "mail",
                    ResolveValueReferenceOptions.ThrowIfEmptyResult);
            }

            // A null mailAddress is passed on as it is, together with the requested address type.
            var result = await obj.As<IExchangeRecipientOps>().MailEnableAsync(alias, mailAddress, param.MailAddressType);

            string[] properties = { "mailNickname", "mail" };
            var directoryPropertyCollection = await obj.GetPropertiesAsync(properties);

            // The stored values are read back. An empty stored nickname falls back to the alias
            // that was sent, while mail gets no such fallback.
            directoryPropertyCollection.TryGetFirstValue("mailNickname", out string resultMailNickname);
            if (string.IsNullOrEmpty(resultMailNickname))
                resultMailNickname = alias;

            directoryPropertyCollection.TryGetFirstValue("mail", out string resultMailAddr);

            result.ExtraInfo["mailNickname"] = resultMailNickname;
            result.ExtraInfo["mail"] = resultMailAddr;
            return result;
        }
    }
}
