using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   /// <summary>
   /// Represents distinguished name syntax.
   /// </summary>
   internal class DistinguishedNameSyntax : StringBaseSyntax
   {
      /// <summary>
      /// Gets the type of the syntax.
      /// </summary>
      /// <value>Syntax type.</value>
      public override SyntaxType Type => SyntaxType.DistinguishedName;

      /// <summary>
      /// Gets ADSI equivalent type.
      /// </summary>
      /// <returns>Corresponding ADSI type</returns>
      protected override ADSTYPEENUM GetAdsTypeEnum()
      {
         // Same ADSI type as DNSyntax, but the display text comes from the string base, not from a
         // name-with-path lookup.
         return ADSTYPEENUM.ADSTYPE_DN_STRING;
      }
   }
}
