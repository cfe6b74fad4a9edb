using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   /// <summary>
   /// Represents account expires syntax.
   /// </summary>
   internal class AccountExpiresSyntax : TimestampSyntax
   {
      /// <summary>
      /// Gets the type of the syntax.
      /// </summary>
      /// <value>Syntax type.</value>
      public override SyntaxType Type => SyntaxType.AccountExpires;

      /// <summary>
      /// <para>
      /// Converts an adsi value to display string.
      /// </para>
      /// <para>
      /// Some general knowledge is used to pick up certain well-known strings and return
      /// them in unlocalized form.
      /// </para>
      /// </summary>
      /// <param name="value">Value to convert.</param>
      /// <param name="context">Localization context.</param>
      /// <returns>Result of the conversion</returns>
      protected override string ToDisplayStringCore(object value, LocalizationContext context)
      {
         // The unspecified sentinel is shown as the localized "Never" instead of a date. The cast
         // throws InvalidCastException unless the value is an IADsLargeInteger. All other values
         // use the timestamp formatting.
         if (AdsLargeInteger.IsUnspecified((IADsLargeInteger)value))
            return context.GetString(InjectableResourceId.Never);

         return base.ToDisplayStringCore(value, context);
      }
   }
}
