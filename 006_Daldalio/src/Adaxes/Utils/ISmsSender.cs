using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Sends SMS texts to a mobile number, returning a string plus warnings, and exposes a length limit
/// and SMTP need.
/// </summary>
public interface ISmsSender
{
	string MobileNumberPropertyName { get; }

	bool SmtpRequired { get; }

	int MessageMaxLength { get; }

	string Send(string mobileNumberArg, string smsTextArg, IAdmObject admObject, out string[] warnings);

	void ThrowIfCannotSendSms();
}
