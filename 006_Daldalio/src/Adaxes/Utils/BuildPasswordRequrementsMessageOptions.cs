/*
 * Bit flags for the password requirements message; 3 asks for both.
 */
using System;

namespace Daldalio.Adaxes.Utils;

[Flags]
internal enum BuildPasswordRequrementsMessageOptions
{
	None = 0,
	PasswordRejectionMessage = 1 << 0,
	HtmlFormat = 1 << 1,
}
