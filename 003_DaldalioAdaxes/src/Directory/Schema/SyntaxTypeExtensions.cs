namespace Daldalio.Adaxes.Directory.Schema
{
   /// <summary>
   /// Extensions for <see cref="SyntaxType"/>.
   /// </summary>
   public static class SyntaxTypeExtensions
   {
      /// <summary>
      /// Only bits 8 to 15 survive, so derived syntaxes share the base of their high byte. For
      /// example, 0x0203 &amp; 0xFF00 = 0x0200.
      /// </summary>
      private const int baseSyntaxMask = 0xFF00;

      /// <summary>
      /// Gets base syntax of the specified syntax.
      /// </summary>
      /// <param name="syntax">Syntax.</param>
      /// <returns>Requested base syntax.</returns>
      public static SyntaxType GetBaseSyntax(this SyntaxType syntax)
      {
         return (SyntaxType)((int)syntax & baseSyntaxMask);
      }

      /// <summary>
      /// Indicates whether the specified syntax is (based on) DN.
      /// </summary>
      /// <param name="syntax">Syntax.</param>
      /// <returns>
      /// <c>True</c> if the syntax is (based on) DN; otherwise, <c>false</c>.
      /// </returns>
      public static bool IsDNSyntax(this SyntaxType syntax)
      {
         // True for DN itself and for any syntax whose bits 8 to 15 match those of DN.
         return GetBaseSyntax(syntax) == SyntaxType.DN;
      }

      /// <summary>
      /// Indicates whether the specified syntax is (based on) Binary.
      /// </summary>
      /// <param name="syntax">Syntax.</param>
      /// <returns>
      /// <c>True</c> if the syntax is (based on) Binary; otherwise, <c>false</c>.
      /// </returns>
      public static bool IsBinary(this SyntaxType syntax)
      {
         return GetBaseSyntax(syntax) == SyntaxType.Binary;
      }
		
      /// <summary>
      /// Indicates whether the specified syntax is kind of binary blob.
      /// </summary>
      /// <param name="syntax">Syntax.</param>
      /// <returns>
      /// <c>True</c> if the syntax is kind of binary blob; otherwise, <c>false</c>.
      /// </returns>
      public static bool IsBinaryBlob(this SyntaxType syntax)
      {
         // This is an exact match, unlike IsBinary. Only Binary and Image count, not other
         // syntaxes that share the Binary base.
         return syntax == SyntaxType.Binary || syntax == SyntaxType.Image;
      }
   }
}
