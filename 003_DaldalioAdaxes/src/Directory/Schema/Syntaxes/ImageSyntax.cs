/*
 * Binary syntax reported under the Image type, inheriting all conversions.
 */
namespace Daldalio.Adaxes.Directory.Schema.Syntaxes
{
   internal class ImageSyntax : BinarySyntax
   {
      public override SyntaxType Type => SyntaxType.Image;
   }
}
