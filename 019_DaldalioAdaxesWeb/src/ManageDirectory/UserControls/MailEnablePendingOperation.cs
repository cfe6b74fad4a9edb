/*
 * Mail-enables each directory object of a multi-object pending operation, using one alias,
 * address, address type and administrative group path given at construction. For each target,
 * ExecuteOperation binds the object through AdmObjectFactory and settles the address, which may
 * come from the object's own mail value. It then calls AdsiHelper.MailEnable and, on success,
 * reads back mailNickname and mail and stores them as extra info on the OperationInfo.
 */
using System;
using System.Collections;
using System.Globalization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    public class MailEnablePendingOperation : MultipleObjectsPendingOperation
    {
        /// <summary>
        /// These constructor arguments are kept unchanged and applied to every target object.
        /// mailAddress may hold the substitution marker instead of a real address.
        /// </summary>
        private string alias;
        private string mailAddress;
        private string mailAddressType;
        private string administrativeGroupPath;

        public MailEnablePendingOperation(
            IList targetObjects,
            IHttpContext context,
            PendingOperationStatus status,
            string alias,
            string mailAddress,
            string mailAddressType,
            string administrativeGroupPath
            )
            : base(targetObjects, context, status)
        {
            this.alias = alias;
            this.mailAddress = mailAddress;
            this.mailAddressType = mailAddressType;
            this.administrativeGroupPath = administrativeGroupPath;
        }

        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(OperationInfo operationInfo)
        {
            if (operationInfo == null)
            {
                throw new ArgumentNullException("operationInfo");
            }

            DirectoryObjectInfo targetObject = (DirectoryObjectInfo)operationInfo.TargetObject;
            IAdmTop targetAdmObject = AdmObjectFactory.GetObject<IAdmTop>(targetObject.Path, Context, 0);

            string actualMailAddress;
            // This marker means "keep each object's current address", so one operation can run
            // over many objects without a shared address. The comparison is exact and
            // case-sensitive.
            if (StringComparer.Ordinal.Equals(mailAddress, ExchangeMailEnableControlPresenter.MailAddressSubstitution))
            {
                actualMailAddress = targetObject.GetPropertyValue<string>("mail");
                // An object with no mail value gets an Error result naming the attribute by its
                // schema display name. No mail-enable call is made for that object.
                if (string.IsNullOrEmpty(actualMailAddress))
                {
                    IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(Context);
                    string mailAttributeDisplayName = AdsiSchemaHelper.GetPropertyDisplayName("mail", targetObject.ObjectType, service.Schema);

                    string message = string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorFailedGetEmailAddressTemplate,
                        mailAttributeDisplayName);

                    return new OperationResult(BuildOperationName(targetObject), message, OperationResultType.Error);
                }
            }
            else
            {
                actualMailAddress = mailAddress;
            }

			string operationName;
            OperationResult result = AdsiHelper.MailEnable(
                (IAdmExchangeMailOps)targetAdmObject,
                alias,
                actualMailAddress,
                mailAddressType,
                administrativeGroupPath,
                out operationName);

            // Any result other than Success, warnings included, is passed on as it is, with no
            // extra info recorded.
            if (result.ResultType != OperationResultType.Success)
            {
                return result;
            }

            //≈сли возможно, запишем в extra info актуальные значени€ этих атрибутов.
            string mailNickname = null;
            string mail = null;

            // Reading back is best effort: a COM failure leaves both values null, and the
            // successful mail-enable result is still returned.
            try
            {
                targetAdmObject.GetInfoEx(new string[] { "mailNickname", "mail" }, 0);
                IADsPropertyList cache = (IADsPropertyList)targetAdmObject;
                mailNickname = AdsiHelper.GetSinglePropertyValue<string>(cache, "mailNickname");
                mail = AdsiHelper.GetSinglePropertyValue<string>(cache, "mail");
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }

			// When the alias could not be read back, the requested alias is recorded instead. The
			// mail value is recorded even when it is null.
			if (mailNickname == null)
			{
				mailNickname = this.alias;
			}

            operationInfo.SetExtraInfo("mailNickname", mailNickname);
            operationInfo.SetExtraInfo("mail", mail);

            return result;
        }

        /// <summary>
        /// Builds the operation name attached to the error result by putting the object's full name
        /// into the localized template.
        /// </summary>
        private static string BuildOperationName(DirectoryObjectInfo targetObject)
        {
            string fullObjectName = AdsiHelper.GetObjectFullName(targetObject.Path);
            return string.Format(
                CultureInfo.CurrentCulture,
                Strings.EstablishEmailAddressTemplate,
                fullObjectName);
        }
    }
}
