using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	/// <summary>
	/// Mail goes out through the Adaxes Service rather than from the web server. Check
	/// AreMailSettingsConfigured first, and read the outcome from the returned OperationResult.
	/// </summary>
	public interface IAdaxesServiceSettings : IDirectoryObject
	{
		/// <summary>
		/// Gets a value indicating whether email settings of the Adaxes Service are configured.
		/// </summary>
		bool AreMailSettingsConfigured { get; }

		/// <summary>
		/// Sends a mail message via the Adaxes Service.
		/// </summary>
		/// <param name="fromAddress">The address of the message sender, can be <see langword="null"/>.</param>
		/// <param name="toAddress">The comma-separated addresses of the message recipients.</param>
		/// <param name="subject">The message subject.</param>
		/// <param name="text">The message body.</param>
		OperationResult SendMail(string fromAddress, string toAddress, string subject, string text);
	}
}
