/*
 * Sends SMS text through the ISendSmsOps view of the object passed as admTop and returns
 * SendSmsAsync's result unchanged. Null text is rejected at construction, while empty text is
 * allowed.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class SendSmsOperation : DirectoryOperation
{
	private readonly string smsText;

	public SendSmsOperation(IDirectoryObject admTop, string smsText) : base(admTop)
	{
		if (smsText == null)
		{
			throw new ArgumentNullException(nameof(smsText));
		}

		this.smsText = smsText;
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		return DirectoryObject.As<ISendSmsOps>().SendSmsAsync(smsText);
	}
}
