/*
 * COM-visible dual interface for the password generation settings of a reset-password action. It
 * holds a generation type, a minimum and maximum length, and the upper-case, lower-case, special,
 * digit and other character sets.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	[GuidAttribute("B32B97EC-C734-4266-AE68-4D41C2FDA1D6")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmResetPasswordAction3
	{
		ADM_PASSWORDGENERATIONTYPE_ENUM PasswordGenerationType { get; set; }

		int PasswordGenerationMinLength { get; set; }

		int PasswordGenerationMaxLength { get; set; }

		string PasswordGenerationUpperLetters { get; set; }

		string PasswordGenerationLowerLetters { get; set; }

		string PasswordGenerationSpecialChars { get; set; }

		string PasswordGenerationDigits { get; set; }

		string PasswordGenerationOtherChars { get; set; }
	}
}
