using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <summary>
  /// Describes information about value references.
  /// </summary>
  /// <csdk-class-id>039FDA8F-35C4-4914-B876-C54F1E21CC81</csdk-class-id>
  [ComVisible(true)]
  public struct ValueReferenceInfo
  {
    /// <summary>
    /// Property name for value reference.
    /// </summary>
    [MarshalAs(UnmanagedType.BStr)]
    public string PropertyName;

    /// <summary>
    /// Text of the value reference as it appears in the source string, starting at StartPos.
    /// </summary>
    [MarshalAs(UnmanagedType.BStr)]
    public string Value;

    /// <summary>
    /// Start position of the value reference in the source string.
    /// </summary>
    public int StartPos;

    /// <summary>
    /// Specifies whether the value reference is valid.
    /// </summary>
    [MarshalAs(UnmanagedType.VariantBool)]
    public bool Valid;
  };
}
