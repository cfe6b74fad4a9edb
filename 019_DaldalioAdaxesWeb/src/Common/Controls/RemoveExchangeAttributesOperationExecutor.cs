/*
 * Removes Exchange attributes from each object by calling AdsiHelper.RemoveExchangeAttributes and
 * returning its OperationResult.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	public class RemoveExchangeAttributesOperationExecutor : SimpleExchangeTaskOperationExecutor
	{
		public override string StatusMessage
		{
			get { return CommonStrings.RemovingExchangeAttributes; }
		}

		protected override OperationResult PerformExchangeTask(IAdmExchangeMailOps exchangeObj)
		{
			if (exchangeObj == null)
			{
				throw new ArgumentNullException("exchangeObj");
			}

			string errorMessage;
			return AdsiHelper.RemoveExchangeAttributes(exchangeObj, out errorMessage);
		}
	}
}
