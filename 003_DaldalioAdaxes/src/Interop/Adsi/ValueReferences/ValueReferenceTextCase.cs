using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <summary>
  /// Describes text case formatting.
  /// </summary>
  /// <csdk-class-id>0A16EE97-1509-4795-BC17-BC7107C960AB</csdk-class-id>
  [ComVisible(true)]
  public enum ValueReferenceTextCase {
    /// <summary>
    /// Do nothing - output value in a source string as is (default).
    /// </summary>
    AsIs = 0,
		/// <summary>
    /// Output text in letters of lower case.
    /// </summary>
    Lower = 1,
    /// <summary>
    /// Output text in letters of upper case.
    /// </summary>
    Upper = 2
  }
}
