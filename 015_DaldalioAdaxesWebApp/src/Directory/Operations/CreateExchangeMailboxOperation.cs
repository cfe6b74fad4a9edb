/*
 * Creates an Exchange mailbox for a directory object, then adds the values the directory actually
 * assigned to the returned result. ExecuteAsync calls CreateMailbox through the object's
 * IExchangeMailboxOps view. It then re-reads the nickname, address and mailbox database properties
 * and writes them into the result's ExtraInfo, keyed by the same property names.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class CreateExchangeMailboxOperation : IDirectoryOperation
{
	/// <summary>
	/// These are the three properties re-read after creation; each one becomes an ExtraInfo entry.
	/// </summary>
	private static readonly string[] mailboxPropertyNames =
	[
		DirectoryPropertyNames.MailNickname,
		DirectoryPropertyNames.Mail,
		DirectoryPropertyNames.HomeMDB
	];

	private readonly string alias;
	private readonly IDirectoryObject directoryObj;
	private readonly DirectoryObjectKey storage;
	private readonly IAdmServiceContext serviceContext;

	public CreateExchangeMailboxOperation(IDirectoryObject directoryObj, string alias,
		DirectoryObjectKey storage, IAdmServiceContext serviceContext)
	{
		this.alias = alias;
		this.directoryObj = directoryObj;
		this.storage = storage;
		this.serviceContext = serviceContext;
	}

	public async Task<OperationResult> ExecuteAsync()
	{
		var mailboxOps = directoryObj.As<IExchangeMailboxOps>();

		var result = await mailboxOps.CreateMailbox(alias, storage);

		// A non-success result is returned untouched, so ExtraInfo is filled only when the mailbox
		// was actually created.
		if (result.ResultType != OperationResultType.Success)
		{
			return result;
		}

		var props = await directoryObj.GetPropertiesAsync(mailboxPropertyNames);

		props.TryGetFirstValue(DirectoryPropertyNames.MailNickname, out string mailNickname);
		// If the directory returns no nickname, the requested alias is used instead.
		if (string.IsNullOrEmpty(mailNickname))
		{
			mailNickname = alias;
		}

		props.TryGetFirstValue(DirectoryPropertyNames.Mail, out string mail);

		props.TryGetFirstValue(DirectoryPropertyNames.HomeMDB, out DNDirectoryObjectKey actualDatabase);
		var actualDatabaseName = BuildUsedMailboxDatabaseDisplayName(actualDatabase?.GetDN());

		result.ExtraInfo[DirectoryPropertyNames.MailNickname] = mailNickname;
		result.ExtraInfo[DirectoryPropertyNames.Mail] = mail;
		result.ExtraInfo[DirectoryPropertyNames.HomeMDB] = actualDatabaseName;

		return result;
	}

	/// <summary>
	/// Returns the database's short display name, or null when homeMDB could not be read, so that
	/// ExtraInfo entry may be null.
	/// </summary>
	private string BuildUsedMailboxDatabaseDisplayName(DN actualDatabaseDN)
	{
		if (actualDatabaseDN == null)
		{
			return null;
		}

		return DisplayNameBuilder.GetNameOnly(actualDatabaseDN, serviceContext);
	}
}
