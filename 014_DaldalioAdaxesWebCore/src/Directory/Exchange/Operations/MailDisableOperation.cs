/*
 * Removes the email address of a directory object by mail-disabling it, gated by the host
 * application's delete-email-address setting. An object that is not mail-enabled produces a failed
 * result rather than an exception.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations
{
    [ServiceRegistration]
    public class MailDisableOperation : OperationExecution.DirectoryRequestOperation<DisableEmailAddressRequest>
    {
        public MailDisableOperation(DisableEmailAddressRequest request) : base(request)
        {
        }

        protected override void EnsureOperationIsAllowed()
        {
            // Permission comes from the DeleteEmailAddress setting; no separate mail-disable
            // setting is checked here.
            EnsureOperationIsAllowed(this.Context.HostAppOperationsSettings.DeleteEmailAddress);
        }

        protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj);
            var exchangeRecipientOps = obj.As<IExchangeRecipientOps>();
            // Not mail-enabled: returns, not throws, a result wrapping UnwillingToPerformException
            // whose message names the object by its display name.
            if (!exchangeRecipientOps.IsMailEnabled)
            {
                return new OperationResult(new UnwillingToPerformException(string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ErrorDoesNotHaveEmailAddress_srv, obj.BuildDisplayName(true))));
            }
            return await exchangeRecipientOps.MailDisableAsync();
        }
    }
}
