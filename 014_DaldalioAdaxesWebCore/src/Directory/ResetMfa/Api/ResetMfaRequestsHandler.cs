using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Api;

/// <summary>
/// Handles requests related to resetting MFA (Multi-Factor Authentication) for directory objects.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<ResetMfaRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<GetResetMfaStatusRequest, ResetMfaStatusDto>))]
public class ResetMfaRequestsHandler(IDirectoryObjectRequestHandlerContext context)
	: DirectoryObjectRequestHandlerBase(context),
		IRequestHandler<ResetMfaRequest, OperationResult>,
		IRequestHandler<GetResetMfaStatusRequest, ResetMfaStatusDto>
{
	/// <summary>
	/// Handles the request to reset MFA (Multi-Factor Authentication) by executing the reset operation.
	/// </summary>
	/// <param name="request">The request describing the MFA reset to perform.</param>
	/// <param name="cancellationToken">The cancellation token to monitor for request cancellation.</param>
	/// <returns>
	/// A task that returns the <see cref="OperationResult"/> of the executed reset operation.
	/// </returns>
	public async Task<OperationResult> Handle(ResetMfaRequest request, CancellationToken cancellationToken)
	{
		return await Context.OperationExecutor.ExecuteOperationAsync<ResetMfaRequest, ResetMfaOperation>(request);
	}


	/// <summary>
	/// Handles the retrieval of MFA (Multi-Factor Authentication) status for a specified directory object.
	/// </summary>
	/// <param name="request">The request containing the directory object key for which to retrieve MFA status.</param>
	/// <param name="cancellationToken">The cancellation token to monitor for request cancellation.</param>
	/// <returns>
	/// A task that returns a <see cref="ResetMfaStatusDto"/> containing MFA status information for the specified directory object.
	/// </returns>
	/// <exception cref="ArgumentNullException">
	/// Thrown when <paramref name="request"/> is <see langword="null"/>.
	/// </exception>
	/// <remarks>
	/// The handler processes the request by performing the following steps:
	/// <list type="number">
	/// <item>Validates the request parameter</item>
	/// <item>Resolves the directory object based on the provided key</item>
	/// <item>Calculates the MFA status using the object's authentication applications and properties</item>
	/// <item>Returns the consolidated MFA status information</item>
	/// </list>
	/// </remarks>
	public async Task<ResetMfaStatusDto> Handle(GetResetMfaStatusRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		// A missing Options object means both statuses are wanted, so callers that send no options
		// get the full report.
		bool needM365Status = request.Options?.Need365Status ?? true;
		bool needAdaxesStatus = request.Options?.NeedAdaxesStatus ?? true;

		// A set so an app activated for several selected objects is reported once.
		HashSet<AuthApplication> adaxesAuthAppsSet = [];
		bool canResetInM365 = false;

		foreach (var objKey in request.DirectoryObjects)
		{
			var dirObj = await GetDirectoryObjectAsync(objKey);

			try
			{
				if (needAdaxesStatus)
				{
					var authApps = dirObj.As<IAuthApplicationsOps>().GetActivatedApps();
					foreach (AuthAppActivationDto appActDto in authApps)
						adaxesAuthAppsSet.Add(appActDto.App);
				}

				// Once any object allows the cloud reset the answer is settled, so later objects
				// skip the check.
				if (needM365Status && !canResetInM365)
				{
					// The cast result is unused; it only makes non-user objects throw the
					// exception caught below, skipping them.
					dirObj.As<IDirectoryUser>();
					if (dirObj.DirectoryType == DirectoryType.AzureAD)
					{
						canResetInM365 = true;
					}
					else if (dirObj.As<Microsoft365.IM365Account>().GetM365ObjectId() != Guid.Empty)
					{
						canResetInM365 = true;
					}
				}
			}
			catch (Common.Errors.InappropriateDirectoryObjectException ex)
			{
				// Do nothing - this is an object for which M365 and Adaxes MFA Status cannot be retrieved
			}
		}
		// Sorted so the returned app list has a stable order regardless of which objects were
		// selected first.
		var adaxesAuthApps = adaxesAuthAppsSet.ToArray();
		Array.Sort(adaxesAuthApps);

		var result = new ResetMfaStatusDto
		{
			CanResetInM365 = canResetInM365,
			AdaxesActivatedApps = adaxesAuthApps,
		};

		return result;
	}
}
