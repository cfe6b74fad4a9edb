namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides access to AdmService mail settings.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("32226044-AFB2-4650-9365-042A0716C570")]
	public interface IAdmServiceMailSettings
	{
		/// <summary>
		/// Recieves/Sets Boolean representing whether current credentials are used for mail delivery
		/// or not.
		/// </summary>
		[Obsolete("The property is not used any more.")]
		bool DefaultCredentials { get; set; }
		/// <summary>
		/// Turns on SSL for the SMTP connection; Port has to match the mode the server expects.
		/// </summary>
		bool EnableSsl { get;set; }

		/// <summary>
		/// Default sender address; ValidateFromMail checks a value before it is used.
		/// </summary>
		string From { get; set; }

		/// <summary>
		/// Host and Port can be checked first with ValidateSmtpServer.
		/// </summary>
		string Host { get; set; }

		/// <summary>
		/// SMTP server port.
		/// </summary>
		int Port { get; set; }

		/// <summary>Recieves/Sets Password for account to be used for mail delivery.</summary>
		[Obsolete("The property is not used any more.")]
		string Password { get; set; }

		/// <summary>Recieves/Sets user name for account to be used for mail delivery.</summary>
		[Obsolete("The property is not used any more.")]
		string UserName { get; set; }

		/// <summary>Returns SmtpAuth object.</summary>
		IAdmSmtpAuth SmtpAuth { get; set; }

		/// <summary>
		/// Saves mail settings.
		/// </summary>
		void Save();

		/// <summary>
		/// Sends an email message.
		/// </summary>
		/// <param name="toArg">
		/// A semicolon-delimited list of recipient addresses to place on the To: line.
		/// </param>
		/// <param name="subjectArg">
		/// Subject line for the message.
		/// </param>
		/// <param name="textBodyArg">Plain text message body.</param>
		/// <param name="htmlBodyArg">Html text message body.</param>
		/// <param name="fromAddressArg">Sender's address.</param>
		/// <param name="ccArg">
		/// A semicolon-delimited list of recipient addresses to place on the Cc: line.
		/// </param>
		/// <param name="bccArg">
		/// A semicolon-delimiter list of recipient addresses to place on the Bcc: line.
		/// </param>
		void SendMail(string toArg, string subjectArg, string textBodyArg, string htmlBodyArg,
			string fromAddressArg, string ccArg, string bccArg);

		/// <summary>
		/// Tests mail settings by sending test email message.
		/// </summary>
		/// <param name="recipient">Address of the test message recipient. [Out]</param>
		void TestSettings(string recipient);

		/// <summary>
		///  Validates smtp server and port to see if it exists.
		/// </summary>
		/// <param name="hostArg">Name of smtp server to check. [Out]</param>
		/// <param name="portArg">Port where to check server operates. [Out]</param>
		void ValidateSmtpServer(string hostArg, int portArg);

		/// <summary>
		/// Validates authentication settings.
		/// </summary>
		/// <param name="smtpAuthArg">
		/// SmtpAuth object containing authentication info. [Out]
		/// </param>
		void ValidateAuthentication(IAdmSmtpAuth smtpAuthArg);

		/// <summary>
		/// Validated E-mail From address.
		/// </summary>
		/// <param name="fromMailArg">From E-mail address. [Out]</param>
		void ValidateFromMail(string fromMailArg);
	}
}
