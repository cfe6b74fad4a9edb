using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <summary>
  /// Specifies operations on text in generated values.
  /// </summary>
  [ComVisible(true)]
  public struct ValueReferenceTextModifications {
    /// <summary>
    /// Length of the output text; 0 leaves the length as it is.
    /// </summary>
    public int Length;
    /// <summary>
    /// Character a shorter text is padded with up to Length; '\0' for none.
    /// </summary>
    public char PaddingChar;
  }
}
