/*
 * Sends SMS messages through the adaptee and reports outcomes as OperationResult tasks. Sending to
 * the stored mobile number first checks that a number is set, then escapes value references in the
 * text. Sending to an explicit number skips both steps. Both sends run through ExecuteTaskSafe.
 */
using Daldalio.Adaxes.Adsi.ValueReferences;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

[ServiceRegistration(typeof(ISendSmsOps))]
public class SendSmsOps : BaseAdmTopAdapter<IAdmSmsOps>, ISendSmsOps
{
	public SendSmsOps(IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context) { }

	public string MobileNumberPropertyName => Adaptee.MobileNumberPropertyName;

	public Task<OperationResult> SendSmsAsync(string smsText)
	{
		var smsOps = Adaptee;

		try
		{
			// A missing number becomes a failed result here, before any text is escaped or sent.
			smsOps.EnsureMobileNumberSpecified();
		}
		catch (Exception ex)
		{
			return Task.FromResult(new OperationResult(ex));
		}

		// Only this overload escapes the text; SendSmsEx below receives smsText exactly as given.
		smsText = AdmValueReferenceUtils.Instance.Escape(smsText);

		return this.ExecuteTaskSafe(() => smsOps.SendSms(smsText, false), "IAdmSmsOps.SendSms", null);
	}

	public Task<OperationResult> SendSmsAsync(string mobileNumber, string smsText)
	{
		var admSmsOps = Adaptee;

		return this.ExecuteTaskSafe(
			() => admSmsOps.SendSmsEx(mobileNumber, smsText, false),
			"IAdmSmsOps.SendSmsEx",
			null
		);
	}

	public bool IsSmsSettingsConfigured() => Adaptee.IsSmsSettingsConfigured();

	public string GetMobileNumberValidationError()
	{
		var smsOps = Adaptee;
		try
		{
			smsOps.EnsureMobileNumberSpecified();
		}
		catch (Exception ex)
		{
			return ex.Message;
		}

		// An empty string means the check passed; otherwise the exception's message is returned as
		// the error text.
		return string.Empty;
	}

	public int GetMessageMaxLength() => Adaptee.GetMessageMaxLength();
}
