using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Http.Swagger;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Operations;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;

/// <summary>
/// Converts a mailbox to another type.
/// </summary>
public class ConvertMailboxRequest : DirectoryObjectOperationRequest
{
	/// <summary>
	/// Gets or sets the type to convert the mailbox to.
	/// </summary>
	public ConvertMailboxType ConvertTo { get; set; }
}

/// <summary>
/// Creates a mailbox for a recipient.
/// </summary>
public class CreateMailboxRequest : DirectoryObjectOperationRequest
{
	/// <summary>
	/// Gets or sets data to use for creating the mailbox.
	/// </summary>
	[Required]
	public CreateMailboxParameters MailboxParameters { get; set; }
}

/// <summary>
/// Deletes a mailbox of a recipient.
/// </summary>
public class DeleteMailboxRequest : DirectoryObjectOperationRequest
{ }

/// <summary>
/// Enables an email address for a recipient.
/// </summary>
// ReSharper disable once InconsistentNaming
public class EnableEmailAddressRequest : DirectoryObjectOperationRequest
{
	/// <summary>
	/// Gets or sets data to use for mail enabling the directory object.
	/// </summary>
	[Required]
	public ExchangeMailEnableRequestParameters MailEnableParameters { get; set; }
}

/// <summary>
/// Disables an email address for a recipient.
/// </summary>
// ReSharper disable once InconsistentNaming
public class DisableEmailAddressRequest : DirectoryObjectOperationRequest
{ }

/// <summary>
/// Each Enable and Disable request is registered for this single handler, so the container resolves
/// it separately for both request types.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<EnableEmailAddressRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<DisableEmailAddressRequest, OperationResult>))]
public class ExchangeEmailAddressesRequestHandler(IDirectoryObjectRequestHandlerContext context)
	: DirectoryObjectRequestHandlerBase(context),
		IRequestHandler<EnableEmailAddressRequest, OperationResult>,
		IRequestHandler<DisableEmailAddressRequest, OperationResult>
{
	/// <summary>
	/// Maps the request to its operation type and lets the shared executor run it; the cancellation
	/// token is not passed on.
	/// </summary>
	public async Task<OperationResult> Handle(DisableEmailAddressRequest request, CancellationToken cancellationToken)
	{
		return await Context.OperationExecutor.ExecuteOperationAsync<DisableEmailAddressRequest, MailDisableOperation>(request);
	}

	/// <summary>
	/// Same path as disabling; only the operation type differs, and the required mail-enable
	/// parameters travel inside the request.
	/// </summary>
	public async Task<OperationResult> Handle(EnableEmailAddressRequest request, CancellationToken cancellationToken)
	{
		return await Context.OperationExecutor.ExecuteOperationAsync<EnableEmailAddressRequest, MailEnableOperation>(request);
	}
}
