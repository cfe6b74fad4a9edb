using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Defines an interface for operations with SMS messages.
	/// </summary>
	[ComVisible(true)]
	[Guid("B36348D9-B72A-405C-8B1D-B28246E94320")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSmsOps
	{
		/// <summary>
		/// Does nothing; a successful call proves that the object supports these operations.
		/// </summary>
		void PingIAdmSmsOps();

		/// <summary>
		/// Gets a name of property storing a user's mobile phone number.
		/// </summary>
		string MobileNumberPropertyName
		{
			// Read-only. This holds the name of the property, not the number itself.
			get;
		}

		/// <summary>
		/// Determines whether SMTP e-mail settings are required to send SMS messages.
		/// </summary>
		bool SmtpRequired
		{
			// When this is true, sending SMS also depends on SMTP settings, so check them as well
			// as IsSmsSettingsConfigured.
			get;
		}

		/// <summary>
		/// Sends SMS messages to users specified by the Send SMS form.
		/// </summary>
		/// <param name="smsTextArg">The text of the SMS message to send.</param>
		/// <param name="asyncArg">Determines whether to send SMS messages asynchronously. 
		/// If <c>false</c>, the method does not return until the message is sent to all recipients.</param>
		/// <returns>A string containing addresses of phones that messages are sent to. If asyncArg is true, the method returns NULL immediately, not waiting for the messages to be sent.</returns>
		string SendSms(string smsTextArg, bool asyncArg);

		/// <summary>
		/// Sends SMS messages to phone numbers.
		/// </summary>
		/// <param name="mobileNumbersArg">Mobile phone numbers. Mobile phone numbers can be separated by commas or semicolons.</param>
		/// <param name="smsTextArg">The text of the SMS message to send.</param>
		/// <param name="asyncArg">Determines whether to send SMS messages asynchronously. 
		/// If <c>false</c>, the method does not return until the message is sent to all recipients.</param>
		/// <returns>A string containing addresses of phones that messages are sent to. If asyncArg is true, the method returns NULL immediately, not waiting for the messages to be sent.</returns>
		string SendSmsEx(string mobileNumbersArg, string smsTextArg, bool asyncArg);

		/// <summary>
		/// Ensure mobile number specified in user's properties
		/// </summary>
		void EnsureMobileNumberSpecified();

		/// <summary>
		/// Allow to check whether SMS settings are valid
		/// </summary>
		/// <returns>
		/// True if SMS settings are valid.
		/// </returns>
		bool IsSmsSettingsConfigured();

		/// <summary>
		/// Determines max length in chars of SMS message.
		/// </summary>
		int GetMessageMaxLength();
	}
}
