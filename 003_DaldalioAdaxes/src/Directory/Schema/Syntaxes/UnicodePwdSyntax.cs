/*
 * Binary syntax for the unicodePwd attribute. Text is converted to and from the stored bytes
 * through AdsiConvert, but the display string is always the fixed mask DisplayValue, so display
 * output never contains the password.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
	internal class UnicodePwdSyntax : BinarySyntax
	{
		public const String DisplayValue = "******";


		public override SyntaxType Type
		{
			get
			{
				return SyntaxType.UnicodePwd;
			}
		}


		protected override byte[] FromString(String value, LocalizationContext context)
		{
			return AdsiConvert.ConvertPasswordToUnicodePwd(value);
		}


		protected override String ToStringCore(byte[] value, LocalizationContext context)
		{
			return AdsiConvert.ConvertPasswordFromUnicodePwd(value);
		}


		protected override String ToDisplayStringCore(byte[] value, LocalizationContext context)
		{
			return DisplayValue;
		}
	}
}
