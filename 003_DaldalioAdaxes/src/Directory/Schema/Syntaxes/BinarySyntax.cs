/*
 * Converts octet-string attribute values between byte arrays, LDAP values, hex or UTF-8 text, and
 * a summary for people. FromAny turns input from any source into byte[]. The object-typed
 * ToStringCore and ToDisplayStringCore cast to byte[] and pass the array to virtual byte[]
 * overloads, so a subclass such as the GUID syntax changes only the text conversions. The display
 * form names the detected content kind and a size: when detection reports Png, the result is
 * "PNG", the localized image word, then the size in parentheses.
 */
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Utils.Mime;
using System;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   internal class BinarySyntax : Syntax
   {
		public override SyntaxType Type => SyntaxType.Binary;

		/// <summary>
		/// Reported as false because raw octets are not shown to people as text; the display path
		/// summarizes them instead.
		/// </summary>
		public override bool IsHumanReadable => false;

		protected override ADSTYPEENUM GetAdsTypeEnum()
		{
			return ADSTYPEENUM.ADSTYPE_OCTET_STRING;
		}

		public override object FromAny(object value, LocalizationContext context)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			if (value is byte[])
				return value;

			// Strings go through the virtual FromString, so a subclass can parse its own text form
			// before the hex and UTF-8 fallbacks. Any other non-null value is formatted with the
			// context culture and then UTF-8 encoded.
			if (value is string)
				return FromString((string)value, context);
			return Encoding.UTF8.GetBytes(Convert.ToString(value, context.CultureInfo));
		}

	   public override object ToLdap(object value)
	   {
		   return value;
	   }

	   public override object FromLdap(object value)
	   {
		   if (value == null)
			   throw new ArgumentNullException(nameof(value));

		   return LdapValueToByteArray(value);
	   }

		public override object FromLdapFilter(string filterValue)
		{
			// A filter value that parses as an RFC 2254 escaped hex string becomes its bytes; any
			// other value is handled by the base syntax.
			return !Transform.TryParseRfc2254HexString(
				filterValue, out byte[] hexString)
				? base.FromLdapFilter(filterValue)
				: (object) hexString;
		}

		protected sealed override string ToStringCore(object value, LocalizationContext context)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			// The cast throws InvalidCastException for anything other than byte[], so callers must
			// pass values that FromAny has already converted.
			var bytes = (byte[])value;
			return ToStringCore(bytes, context);
		}

		protected sealed override string ToDisplayStringCore(object value, LocalizationContext context)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			var bytes = (byte[])value;
			return ToDisplayStringCore(bytes, context);
		}

		protected virtual byte[] FromString(string value, LocalizationContext context)
		{
			try
			{
				// Text that is not valid hex makes FromHexString throw, and the same text is then
				// stored as its UTF-8 bytes.
				return Transform.FromHexString(value);
			}
			catch (Exception)
			{
				return Encoding.UTF8.GetBytes(value);
			}
		}

		protected virtual string ToStringCore(byte[] value, LocalizationContext context)
		{
			return Transform.ToHexString(value);
		}

		protected virtual string ToDisplayStringCore(byte[] value, LocalizationContext context)
		{
			string type = GetTypeString(MimeParser.Detect(value), context);
			string size = GetSize(value.Length);

			return string.Format(
				context.CultureInfo, "{0} ({1})", type, size);
		}

		private static string GetTypeString(MimeTypeEnum type, LocalizationContext context)
		{
			switch (type)
			{
				case MimeTypeEnum.Bmp:
				case MimeTypeEnum.Gif:
				case MimeTypeEnum.Ico:
				case MimeTypeEnum.Jpeg:
				case MimeTypeEnum.Png:
				case MimeTypeEnum.Svg:
					return type.ToString().ToUpper(CultureInfo.InvariantCulture)
							 + " " + context.GetString(InjectableResourceId.Image);
				case MimeTypeEnum.Csv:
					return context.GetString(InjectableResourceId.CsvDocument);
				case MimeTypeEnum.Pdf:
					return context.GetString(InjectableResourceId.PdfDocument);
				case MimeTypeEnum.Ods:
				case MimeTypeEnum.Xls:
				case MimeTypeEnum.Xlsx:
					return context.GetString(InjectableResourceId.Workbook);
				case MimeTypeEnum.Doc:
				case MimeTypeEnum.Docx:
				case MimeTypeEnum.Odt:
				case MimeTypeEnum.Rtf:
					return context.GetString(InjectableResourceId.WordDocument);
				case MimeTypeEnum.Zip:
				case MimeTypeEnum.Zip7Z:
					return context.GetString(InjectableResourceId.ZipArchive);
				case MimeTypeEnum.Rar:
					return context.GetString(InjectableResourceId.RarArchive);
				default:
					return context.GetString(InjectableResourceId.BinaryData);
			}
		}

	   private static string GetSize(int byteCount)
	   {
		   var size = new AdmByteQuantifiedSize(byteCount);

		   // Units are tried from largest to smallest, and each count is truncated to int, so the
		   // first unit with a whole count above zero wins. For example, if GetMBytes yields 2 and
		   // the larger units yield 0, the result is "2" followed by Strings.MB, formatted with
		   // the invariant culture.
		   int unit = (int)size.GetTBytes();

			if (unit > 0)
				return string.Format(
					CultureInfo.InvariantCulture, "{0} {1}",
					unit, Strings.TB);

			unit = (int)size.GetGBytes();

			if (unit > 0)
				return string.Format(
					CultureInfo.InvariantCulture, "{0} {1}",
					unit, Strings.GB);

			unit = (int)size.GetMBytes();

			if (unit > 0)
				return string.Format(
					CultureInfo.InvariantCulture, "{0} {1}",
					unit, Strings.MB);

			unit = size.GetKBytes();

			if (unit > 0)
				return string.Format(
					CultureInfo.InvariantCulture, "{0} {1}",
					unit, Strings.KB);

			// Below one kilobyte, the plain byte count is shown.
			unit = size.GetBytes();

			return string.Format(
				CultureInfo.InvariantCulture, "{0} {1}",
				unit, Strings.Bytes);
		}
   }
}
