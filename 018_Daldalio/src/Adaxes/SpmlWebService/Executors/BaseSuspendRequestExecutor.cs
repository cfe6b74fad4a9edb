/*
 * Handles suspend-style requests: the subclass chooses which requests apply, and this class checks
 * them and binds the directory object named by the PSO identifier before handing both to
 * ExecuteSuspendOperation. Requests the subclass rejects, and requests without a PSO identifier,
 * get null instead of a response. A real effective date is refused before any binding. The
 * object's class must also pass a capability check. The bound COM object is released after the
 * subclass returns or throws.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.SpmlWebService.Configuration;
using Daldalio.Adaxes.SpmlWebService.Resources;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Messages.Suspend;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Adaxes.SpmlWebService.Executors;

public abstract class BaseSuspendRequestExecutor : BaseExecutor
{
	#region Protected: abstract methods

	/// <summary>
	/// Runs only after every check passed; obj is released as soon as this returns, so
	/// implementations must not keep it.
	/// </summary>
	protected abstract Response ExecuteSuspendOperation(Request request, IADs obj);
	protected abstract bool IsSupportedRequest(Request request);

	#endregion

	#region Protected: methods

	protected override Response ExecuteImpl(Request request)
	{
		// Returning null rather than a failure response marks the request as not handled by this
		// executor.
		if (!IsSupportedRequest(request))
		{
			return null;
		}

		RequestWithPsoId requestWithId = request as RequestWithPsoId;

		if (requestWithId == null)
		{
			return null;
		}

		ValidateRequestWithPsoId(requestWithId);

		var basicDatedRequest = requestWithId as BasicDatedRequest;

		if (basicDatedRequest != null)
		{
			if (basicDatedRequest.EffectiveDate.HasValue)
			{
				// A date of DateTime.MinValue counts as no date, so only a real date is refused.
				if (basicDatedRequest.EffectiveDate.Value != DateTime.MinValue)
				{
					return CreateFailureResponse(ErrorCode.UnsupportedExecutionMode,
						Strings.ErrorEffectiveAttributeIsNotSupported, requestWithId.RequestId);
				}
			}
		}

		IADs obj = BindToObjectByPsoId(requestWithId.PsoId);

		try
		{
			if (!SpmlTargetsInfo.Instance.IsCapabilitySupportedForObjectClass(
				CapabilityCode.Search, obj.Class))
			{
				var message = ExceptionHelper.FormatMessage(
					Strings.ErrorCapabilityIsNotSupportedForObjectClassTemplate,
					CapabilityCode.Search, obj.Class);

				return CreateFailureResponse(ErrorCode.UnsupportedExecutionMode, message, requestWithId.RequestId);
			}

			return this.ExecuteSuspendOperation(request, obj);
		}
		finally
		{
			// The IsComObject guard keeps ReleaseComObject from throwing on a non-COM object.
			if (Marshal.IsComObject(obj))
			{
				Marshal.ReleaseComObject(obj);
			}
		}
	}

	#endregion
}
