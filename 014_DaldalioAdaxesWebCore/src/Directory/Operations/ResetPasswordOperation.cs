/*
 * Resets a user's password and optionally adjusts related account settings. All changes are
 * collected as property modifications: the password, pwdLastSet, a cannot-change flag, a masked
 * userAccountControl update and an unlock. They are put on the object together and committed by
 * one SetInfoAsync call. A password restriction failure is re-reported as a password policy
 * violation.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Password;
using Daldalio.Adaxes.Web.Core.Directory.Password.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class ResetPasswordOperation(ResetPasswordRequest request, IValueReferenceUtils valueReferenceUtils)
	: DirectoryRequestOperation<ResetPasswordRequest>(request)
{
	protected override void EnsureOperationIsAllowed()
	{
		EnsureOperationIsAllowed(Context.HostAppOperationsSettings.ResetPassword);
	}

	protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
	{
		ArgumentNullException.ThrowIfNull(obj);

		// The password is chosen in order: the explicit password, then the template resolved
		// against this object, then an empty string.
		var actualPassword = Request.Password ?? valueReferenceUtils.Resolve(Request.PasswordTemplate, obj, null) ?? string.Empty;
		var modifications = new List<DirectoryPropertyModificationDto>();
		var modification = new DirectoryPropertyModificationDto("unicodePwd", DirectoryValueType.String, [actualPassword]);
		modifications.Add(modification);

		// The mask selects which userAccountControl bits to change, and the value gives their new
		// state. A bit that is in the mask but not in the value is cleared.
		int controlsMask = 0, controlsValue = 0;
		if (Request.Options.MustChangePassword != null)
		{
			// A pwdLastSet of 0 (an unspecified timestamp) is sent for this case. The mask bit is set
			// without a value bit, which clears DontExpirePassword.
			if (Request.Options.MustChangePassword == true)
			{
				controlsMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
				var pwdLastSet = new DirectoryPropertyModificationDto("pwdLastSet",
					DirectoryValueType.Timestamp,
					[new TimestampDto(Daldalio.Adaxes.Models.Directory.TimestampKind.Unspecified)]);
				modifications.Add(pwdLastSet);
			}
			else
			{
				// When the user must not change the password, pwdLastSet is written as the large
				// integer -1 instead of the unspecified timestamp.
				var pwdLastSet = new DirectoryPropertyModificationDto("pwdLastSet",
					DirectoryValueType.LargeInteger,
					[new LargeIntegerDto(-1)]);
				modifications.Add(pwdLastSet);
			}
		}

		if (Request.Options.CannotChangePassword != null)
		{
			var cannotChangePassword = new DirectoryPropertyModificationDto("adm-CanNotChangePassword",
				DirectoryValueType.Boolean, [Request.Options.CannotChangePassword.Value]);
			modifications.Add(cannotChangePassword);
		}

		// Both the must-change and never-expires options touch the same bit. For example, with
		// MustChangePassword=true and PasswordNeverExpires=true, both mask and value hold the bit,
		// so it ends up set.
		if (Request.Options.PasswordNeverExpires != null)
		{
			if (Request.Options.PasswordNeverExpires == true)
			{
				 controlsValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
			}
			 controlsMask |= (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD;
		}

		// userAccountControl is only written when at least one bit was selected.
		if (controlsMask != 0)
		{
			var userAccountControl = new DirectoryPropertyModificationDto("userAccountControl", controlsValue,
				controlsMask);
			modifications.Add(userAccountControl);
		}

		if (Request.UnlockAccount)
		{
			var lockoutTime = new DirectoryPropertyModificationDto("lockoutTime",
				DirectoryValueType.Timestamp,
				[new TimestampDto(Daldalio.Adaxes.Models.Directory.TimestampKind.Unspecified)]);
			modifications.Add(lockoutTime);
		}

		obj.PutModifications(modifications);

		var result = await obj.SetInfoAsync().ConfigureAwait(false);
		// The result type, inner messages and actual DN are kept; only the exception is swapped.
		if (result.Exception != null && result.Exception is Adsi.Exceptions.PasswordRestrictionException)
		{
			result = new(result.ResultType,
				new PasswordPolicyViolationException(result.Exception.Message),
				result.InnerMessages,
				result.ActualObjectDN);
		}

		return result;
	}
}
