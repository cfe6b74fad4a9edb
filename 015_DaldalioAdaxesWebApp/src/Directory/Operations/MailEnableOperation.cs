/*
 * Mail-enables a directory object with the given alias, address and address type. It then re-reads
 * mailNickname and mail and adds them to the result's ExtraInfo, so the caller sees the values the
 * directory holds.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class MailEnableOperation : IDirectoryOperation
{
	/// <summary>
	/// Only these two properties are fetched after enabling.
	/// </summary>
	private static readonly string[] mailPropertyNames =
	[
		DirectoryPropertyNames.MailNickname,
		DirectoryPropertyNames.Mail
	];

	private readonly IDirectoryObject directoryObject;
	private readonly ExchangeMailEnableParameters parameters;

	public MailEnableOperation(IDirectoryObject directoryObject, ExchangeMailEnableParameters parameters)
	{
		this.directoryObject = directoryObject;
		this.parameters = parameters;
	}

	public async Task<OperationResult> ExecuteAsync()
	{
		var recipientOps = directoryObject.As<IExchangeRecipientOps>();
		var result = await recipientOps.MailEnableAsync(parameters.Alias, parameters.MailAddress,
			parameters.MailAddressType);
		var props = await directoryObject.GetPropertiesAsync(mailPropertyNames);

		props.TryGetFirstValue(DirectoryPropertyNames.MailNickname, out string mailNickname);
		// An empty or missing nickname falls back to the requested alias; mail has no fallback and
		// may be stored as null.
		if (string.IsNullOrEmpty(mailNickname))
		{
			mailNickname = parameters.Alias;
		}

		props.TryGetFirstValue(DirectoryPropertyNames.Mail, out string mail);

		result.ExtraInfo[DirectoryPropertyNames.MailNickname] = mailNickname;
		result.ExtraInfo[DirectoryPropertyNames.Mail] = mail;

		return result;
	}
}
