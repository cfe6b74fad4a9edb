/*
 * Answers a LookupRequest with a PSO built from the directory object that its PSO identifier
 * names. The PSO is filled from the request's target id, its ReturnData setting and the object's
 * class while the object is still bound. The COM object is released afterwards in finally.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Adaxes.SpmlWebService.Executors;

public class LookupRequestExecutor : BaseExecutor
{
	#region Protected: methods

	protected override Response ExecuteImpl(Request request)
	{
		LookupRequest concrete = request as LookupRequest;

		if (concrete == null)
		{
			return null;
		}

		ValidateRequestWithPsoId(concrete);

		IADs obj = BindToObjectByPsoId(concrete.PsoId);

		try
		{
			Pso pso = CreatePsoFromObject(obj, concrete.PsoId.TargetId, concrete.ReturnData, obj.Class);

			return new LookupResponse(pso, concrete.RequestId);
		}
		finally
		{
			if (Marshal.IsComObject(obj))
			{
				Marshal.ReleaseComObject(obj);
			}
		}
	}

	/// <summary>
	/// Makes failures built for this executor into LookupResponse objects.
	/// </summary>
	protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
	{
		return new LookupResponse(errorCode, errorMessage, requestId);
	}

	#endregion
}
