/*
 * Routes four account requests (disable, enable, unlock and reset) that arrive through MediatR to
 * the operation executor held by the shared handler context, and pairs each request type with an
 * operation type. Disable and enable share one generic status-change operation, closed over the
 * request type, while unlock and reset have their own operation classes. The class is registered
 * once per request interface, so the container resolves it for each of the four requests. Every
 * handler passes the request on unchanged and does not use the cancellation token.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Operations;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Defines a request handler for account operation requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<DisableAccountRequest, OperationResult>))]
	[ServiceRegistration(typeof(IRequestHandler<EnableAccountRequest, OperationResult>))]
	[ServiceRegistration(typeof(IRequestHandler<UnlockAccountRequest, OperationResult>))]
	[ServiceRegistration(typeof(IRequestHandler<ResetAccountRequest, OperationResult>))]
	public class AccountRequestHandler(IDirectoryObjectRequestHandlerContext context)
		: DirectoryObjectRequestHandlerBase(context),
		IRequestHandler<DisableAccountRequest, OperationResult>,
		IRequestHandler<EnableAccountRequest, OperationResult>,
		IRequestHandler<UnlockAccountRequest, OperationResult>,
		IRequestHandler<ResetAccountRequest, OperationResult>
	{
		/// <inheritdoc />
		public async Task<OperationResult> Handle(DisableAccountRequest request, CancellationToken cancellationToken)
		{
			// The executor receives the request as is. ChangeAccountStatusOperation is closed over
			// DisableAccountRequest here and over EnableAccountRequest in the next handler, so
			// both requests use one operation class.
			return await this.Context.OperationExecutor.ExecuteOperationAsync<DisableAccountRequest, ChangeAccountStatusOperation<DisableAccountRequest>>(request);
		}

		/// <inheritdoc />
		public async Task<OperationResult> Handle(EnableAccountRequest request, CancellationToken cancellationToken)
		{
			return await this.Context.OperationExecutor.ExecuteOperationAsync<EnableAccountRequest, ChangeAccountStatusOperation<EnableAccountRequest>>(request);
		}

		/// <inheritdoc />
		public async Task<OperationResult> Handle(UnlockAccountRequest request, CancellationToken cancellationToken)
		{
			// Unlock uses its own operation type rather than the generic status-change operation.
			return await this.Context.OperationExecutor.ExecuteOperationAsync<UnlockAccountRequest, UnlockAccountOperation>(request);
		}

		/// <inheritdoc />
		public async Task<OperationResult> Handle(ResetAccountRequest request, CancellationToken cancellationToken)
		{
			// Reset is handed to ResetAccountOperation in the same way.
			return await this.Context.OperationExecutor.ExecuteOperationAsync<ResetAccountRequest, ResetAccountOperation>(request);
		}
	}
}
