/*
 * Removes mail addresses from each Exchange object by calling AdsiHelper.MailDisable and returning
 * the OperationResult it produces.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class MailDisableOperationExecutor : SimpleExchangeTaskOperationExecutor
	{
		public override string StatusMessage
		{
			get { return CommonStrings.DeletingEmailAddresses; }
		}

		protected override OperationResult PerformExchangeTask(IAdmExchangeMailOps exchangeObj)
		{
			if (exchangeObj == null)
			{
				throw new ArgumentNullException("exchangeObj");
			}

			string errorMessage;
			return AdsiHelper.MailDisable(exchangeObj, out errorMessage);
		}
	}
}
