/*
 * Binary syntax for GUID values: text is read and written in GUID form when possible, with the
 * binary hex, UTF-8 and summary forms as fallbacks.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   internal class GuidSyntax : BinarySyntax
   {
      public override SyntaxType Type => SyntaxType.Guid;

	   protected override byte[] FromString(string value, LocalizationContext context)
      {
         try
         {
            var guid = new Guid(value);
            return guid.ToByteArray();
         }
         catch (Exception)
         {
            return base.FromString(value, context);
         }
      }

      protected override string ToStringCore(byte[] value, LocalizationContext context)
      {
	      try
	      {
		      // The Guid constructor throws unless the array has exactly 16 bytes; the empty
		      // format string gives the hyphenated D form.
		      var guid = new Guid(value);
		      return guid.ToString(string.Empty, context.CultureInfo);
	      }
	      catch (Exception)
	      {
		      return base.ToStringCore(value, context);
	      }
      }

      protected override string ToDisplayStringCore(byte[] value, LocalizationContext context)
      {
         try
         {
            var guid = new Guid(value);
            return guid.ToString(string.Empty, context.CultureInfo);
         }
         catch (ArgumentException)
         {
            // Only ArgumentException is caught here, unlike the catch-all handlers above.
            return base.ToDisplayStringCore(value, context);
         }
      }
   }
}
