/*
 * Deletes the directory object named by a DeleteRequest's PSO identifier. A recursive request
 * removes the whole subtree through the object's own IADsDeleteOps. Otherwise the parent container
 * is bound from obj.Parent and deletes the child by class and name. Both objects are released in
 * nested finally blocks.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Adaxes.SpmlWebService.Executors;

public class DeleteRequestExecutor : BaseExecutor
{
	#region Protected: methods

	protected override Response ExecuteImpl(Request request)
	{
		DeleteRequest concrete = request as DeleteRequest;

		if (concrete == null)
		{
			return null;
		}

		ValidateRequestWithPsoId(concrete);

		IADs obj = BindToObjectByPsoId(concrete.PsoId);

		try
		{
			if (concrete.Recursive)
			{
				// This cast throws InvalidCastException if the bound object lacks IADsDeleteOps.
				IADsDeleteOps deleteOps = (IADsDeleteOps)obj;
				deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);

				return new DeleteResponse(StatusCode.Success, concrete.RequestId);
			}

			IADsContainer parent = (IADsContainer)BindToObjectById(obj.Parent, null);

			try
			{
				// A non-recursive delete of an object that still has children fails here; the
				// catch below turns that into a failure response.
				parent.Delete(obj.Class, obj.Name);

				return new DeleteResponse(StatusCode.Success, concrete.RequestId);
			}
			catch (COMException ex)
			{
				// Win32 error 8213 is reported as ContainerNotEmpty; any other COM error
				// propagates.
				if (ex.ErrorCode == ComHresult.FromWin32(8213))
				{
					return CreateFailureResponse(ErrorCode.ContainerNotEmpty, ex.Message, concrete.RequestId);
				}
				else
				{
					throw;
				}
			}
			finally
			{
				if (Marshal.IsComObject(parent))
				{
					Marshal.ReleaseComObject(parent);
				}
			}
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
	/// Turns every failure built through CreateFailureResponse into a DeleteResponse with the code,
	/// message and request id.
	/// </summary>
	protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
	{
		return new DeleteResponse(errorCode, errorMessage, requestId);
	}

	#endregion
}
