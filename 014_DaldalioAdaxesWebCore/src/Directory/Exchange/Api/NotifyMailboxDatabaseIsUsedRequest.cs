/*
 * Tells the handler that a mailbox database was used for a directory object, and returns no value.
 * Database is required, while the AllowedDatabases Guid array is optional.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

public class NotifyMailboxDatabaseIsUsedRequest : DirectoryObjectRequestBase, IRequest
{
	[Required]
	public DirectoryObjectKey Database { get; set; }

	public Guid[] AllowedDatabases { get; set; }
}
