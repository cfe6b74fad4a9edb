using MediatR;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Operations;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Request for retrieving group members after group copying
	/// </summary>
	public class GetGroupMembersToCopyRequest : DirectoryObjectRequestBase, IRequest<DirectoryObjectDto[]>
	{
		/// <summary>
		/// The properties of new object
		/// </summary>
		[Required]
		public NewDirectoryObjectInfoDto To { get; set; }

		/// <summary>Extended fetch parameters</summary>
		public DirectoryObjectFetchParametersClientData Select { get; set; }
	}

	/// <summary>
	/// Request to retrieve M365 Licenses of another user
	/// </summary>
	public class GetM365LicensesToCopyRequest : DirectoryObjectRequestBase, IRequest<M365LicensesValueDto>
	{
		/// <summary>
		/// The properties of new object
		/// </summary>
		[Required]
		public NewDirectoryObjectInfoDto To { get; set; }
	}

	/// <summary>
	/// Request to retrieve errors from a sms send operation.
	/// </summary>
	public class GetMobileNumberValidationErrorRequest : DirectoryObjectRequestBase, IRequest<string>
	{
	}

	/// <summary>
	/// Request to retrieve objectGUID
	/// </summary>
	public class GetObjectGuidRequest : DirectoryObjectRequestBase, IRequest<Guid>
	{
	}

	/// <summary>
	/// Request to get a photo of the object.
	/// </summary>
	public class GetPhotoRequest : DirectoryObjectRequestBase, IRequest<byte[]>
	{
	}

	/// <summary>
	/// Request to modify a directory object
	/// </summary>
	public class ModifyDirectoryObjectRequest : DirectoryObjectOperationRequest, IRequestWithObjectModifications
	{
		/// <summary>
		/// The directory object attributes' modifications
		/// </summary>
		public DirectoryPropertyModificationDto[] Properties { get; set; }

		/// <summary>The properties of the user's Microsoft 365 account</summary>
		[Obsolete("Add modifications to Properties for M365 related properties.")]
		public M365PropertiesModificationLegacyDto M365 { get; set; }

		/// <summary>The photo of the object</summary>
		public byte[] Photo { get; set; }
	}

	/// <summary>
	/// Request handler for <see cref="ModifyDirectoryObjectRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<ModifyDirectoryObjectRequest, OperationResult>))]
	public class ModifyDirectoryObjectRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<ModifyDirectoryObjectRequest, OperationResult>
	{
		/// <summary>
		/// Dependencies such as the operation executor come from the shared handler context held by
		/// the base class.
		/// </summary>
		public ModifyDirectoryObjectRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
		{
		}

		/// <summary>
		/// Runs the modification as a ModifyDirectoryObjectOperation through the operation executor
		/// and returns that operation's result.
		/// </summary>
		public async Task<OperationResult> Handle(ModifyDirectoryObjectRequest request,
			CancellationToken cancellationToken)
		{
			// Fails fast on a null request before anything is handed to the operation executor.
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			try {
				// A NotSupportedException from the modification is rethrown as
				// InvalidRequestException with the same message, so it is reported as a request
				// error rather than a server fault.
				return await Context.OperationExecutor.ExecuteOperationAsync<ModifyDirectoryObjectRequest,
					ModifyDirectoryObjectOperation>(request);
			} catch (NotSupportedException e) {
				throw new InvalidRequestException(e.Message);
			}
		}
	}

	/// <summary>
	/// Request to move a directory object to another container
	/// </summary>
	public class MoveObjectRequest : DirectoryObjectOperationRequest
	{
		/// <summary>
		/// The target container of the move
		/// </summary>
		[Required]
		public DirectoryObjectKey TargetContainer { get; set; }
	}

	/// <summary>
	/// Request handler for <see cref="MoveObjectRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<MoveObjectRequest, OperationResult>))]
	public class MoveObjectRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<MoveObjectRequest, OperationResult>
	{
		public MoveObjectRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
		{
		}

		/// <summary>
		/// Delegates to MoveDirectoryObjectOperation; the target container comes from the request.
		/// </summary>
		public async Task<OperationResult> Handle(MoveObjectRequest request, CancellationToken cancellationToken)
		{
			return await Context.OperationExecutor.ExecuteOperationAsync<MoveObjectRequest, MoveDirectoryObjectOperation>(request);
		}
	}

	/// <summary>
	/// Request to reset account
	/// </summary>
	public class ResetAccountRequest : DirectoryObjectOperationRequest
	{
	}

	/// <summary>
	/// Request to restore a directory deleted object
	/// </summary>
	public class RestoreDeletedObjectRequest : DirectoryObjectOperationRequest
	{
		/// <summary>
		/// The target container to restore the deleted object to
		/// </summary>
		[Required]
		public DirectoryObjectKey TargetContainer { get; set; }

		/// <summary>
		/// The desired name of a restored object
		/// </summary>
		public string NewName { get; set; }

		/// <summary>
		/// Check whether the Recycle Bin is enabled in the directory before restore operation attempt
		/// </summary>
		public bool CheckRecycleBinEnabled { get; set; }
	}

	/// <summary>
	/// Request handler for <see cref="RestoreDeletedObjectRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<RestoreDeletedObjectRequest, OperationResult>))]
	public class RestoreDeletedObjectRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<RestoreDeletedObjectRequest, OperationResult>
	{
		public RestoreDeletedObjectRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
		{
		}

		/// <summary>
		/// Delegates to RestoreHereOperation, which receives the target container, the optional new
		/// name and the Recycle Bin check flag from the request.
		/// </summary>
		public async Task<OperationResult> Handle(RestoreDeletedObjectRequest request, CancellationToken cancellationToken)
		{
			return await Context.OperationExecutor.ExecuteOperationAsync<RestoreDeletedObjectRequest, RestoreHereOperation>(request);
		}
	}


	/// <summary>
	/// Request to send an email message with the given subject and text to the directory object.
	/// </summary>
	public class SendMailRequest : DirectoryObjectOperationRequest
	{
		public string Subject { get; set; }

		public string Text { get; set; }
	}

	/// <summary>
	/// Sends the request through SendMailOperation; the executor's task is returned as is, without
	/// awaiting here.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<SendMailRequest, OperationResult>))]
	public class SendMailRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<SendMailRequest, OperationResult>
	{
		public SendMailRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
		{
		}

		public Task<OperationResult> Handle(SendMailRequest request, CancellationToken cancellationToken)
		{
			return Context.OperationExecutor.ExecuteOperationAsync<SendMailRequest, SendMailOperation>(request);
		}
	}

	/// <summary>
	/// Request to send SMS message
	/// </summary>
	public class SendSmsRequest : DirectoryObjectOperationRequest
	{
		/// <summary>
		/// The text of the SMS message
		/// </summary>
		[Required]
		public string Text { get; set; }
	}

	/// <summary>
	/// Request handler for <see cref="SendSmsRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetMobileNumberValidationErrorRequest, string>))]
	[ServiceRegistration(typeof(IRequestHandler<SendSmsRequest, OperationResult>))]
	public class SendSmsRequestHandler : DirectoryObjectRequestHandlerBase,
		IRequestHandler<SendSmsRequest, OperationResult>,
		IRequestHandler<GetMobileNumberValidationErrorRequest, string>
	{
		/// <summary>
		/// One handler serves both SMS sending and the mobile number validation query, and is
		/// registered under both request interfaces.
		/// </summary>
		public SendSmsRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
		{
		}

		public async Task<OperationResult> Handle(SendSmsRequest request, CancellationToken cancellationToken)
		{
			return await Context.OperationExecutor.ExecuteOperationAsync<SendSmsRequest, SendSmsOperation>(request);
		}

		/// <summary>
		/// Reads the mobile number validation error straight from the object's SMS operations; no
		/// operation is run through the executor.
		/// </summary>
		public async Task<string> Handle(GetMobileNumberValidationErrorRequest request, CancellationToken cancellationToken)
		{
			IDirectoryObject obj = await GetDirectoryObjectAsync(request.DirectoryObject);
			// The object is converted to ISendSmsOps, so the call assumes the object supports SMS
			// sending.
			ISendSmsOps ops = obj.As<ISendSmsOps>();
			return ops.GetMobileNumberValidationError();
		}
	}

	/// <summary>
	/// Request to unlock an account
	/// </summary>
	public class UnlockAccountRequest : DirectoryObjectOperationRequest
	{
	}
}
