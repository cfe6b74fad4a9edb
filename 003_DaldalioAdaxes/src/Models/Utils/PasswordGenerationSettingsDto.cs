/*
 * Settings for password generation: a length range and one character set for each character class.
 */
namespace Daldalio.Adaxes.Models.Utils
{
	public class PasswordGenerationSettingsDto
	{
		public int MinLength { get; set; }

		public int MaxLength { get; set; }

		public string LowerChars { get; set; }

		public string UpperChars { get; set; }

		public string NumericChars { get; set; }

		public string SpecialChars { get; set; }

		public string OtherChars { get; set; }

		public static PasswordGenerationSettingsDto CreateDefault() =>
			new PasswordGenerationSettingsDto
			{
				MinLength = 8,
				MaxLength = 10,
				LowerChars = "abcdefgijkmnopqrstwxyz",
				UpperChars = "ABCDEFGHJKLMNPQRSTWXYZ",
				NumericChars = "23456789",
				SpecialChars = string.Empty,
				OtherChars = string.Empty
			};
	}
}
