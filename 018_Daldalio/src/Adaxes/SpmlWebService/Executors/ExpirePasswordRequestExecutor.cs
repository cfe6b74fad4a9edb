/*
 * Forces the password of the object named by an ExpirePasswordRequest to expire. The request is
 * accepted only when RemainingLogins is exactly 1 and the object's class supports the Password
 * capability. pwdLastSet is set to 0 and the never-expires flag is cleared from
 * userAccountControl. One SetInfo then writes both changes, and the COM object is released in
 * finally.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.SpmlWebService.Configuration;
using Daldalio.Adaxes.SpmlWebService.Resources;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Messages.Password;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Adaxes.SpmlWebService.Executors;

public class ExpirePasswordRequestExecutor : BaseExecutor
{
	#region Protected: methods

	protected override Response ExecuteImpl(Request request)
	{
		ExpirePasswordRequest concrete = request as ExpirePasswordRequest;

		if (concrete == null)
		{
			return null;
		}

		ValidateRequestWithPsoId(concrete);

		// For example, a RemainingLogins of 0 or 2 fails here before the directory is contacted.
		if (concrete.RemainingLogins != 1)
		{
			return CreateFailureResponse(ErrorCode.UnsupportedIdentifierType,
				Strings.ErrorOnly1IsSupportedAsValueForRemainingLoginsAttribute, concrete.RequestId);
		}

		IADs obj = BindToObjectByPsoId(concrete.PsoId);

		try
		{
			if (!SpmlTargetsInfo.Instance.IsCapabilitySupportedForObjectClass(
				CapabilityCode.Password, obj.Class))
			{
				var message = ExceptionHelper.FormatMessage(
					Strings.ErrorCapabilityIsNotSupportedForObjectClassTemplate,
					CapabilityCode.Password, obj.Class);

				return CreateFailureResponse(ErrorCode.UnsupportedExecutionMode, message, concrete.RequestId);
			}

			// In Active Directory, a pwdLastSet of 0 means the user must change the password at
			// next logon.
			obj.Put("pwdLastSet", 0);
			var userAccountControl = obj.Get("userAccountControl");
			// Only the never-expires bit is cleared. For example, 0x10200 with flag 0x10000
			// becomes 0x200. The cast throws if Get does not return a boxed int.
			int newValue = (int)userAccountControl & ~(int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
			obj.Put("userAccountControl", newValue);
			// Both Put calls stay in the property cache until this call, so nothing is written if
			// an earlier step throws.
			obj.SetInfo();

			return new ExpirePasswordResponse(StatusCode.Success, concrete.RequestId);
		}
		finally
		{
			if (Marshal.IsComObject(obj))
			{
				Marshal.ReleaseComObject(obj);
			}
		}
	}

	protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
	{
		return new ExpirePasswordResponse(errorCode, errorMessage, requestId);
	}

	#endregion
}
