/*
 * Describes a credential check outcome that converts to an exception or an error DTO.
 */
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Utils.Security;
internal interface IVerifyCredentialResult {
	bool Succeeded { get; }

	Exception ToException(bool forLegacy);
	VerifyCredentialErrorDto ToErrorDto();
}
