using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ValueReferences {
  /// <summary>
  /// A set of tools to work with value references.
  /// </summary>
  /// <csdk-class-id>38334AE6-56EF-437B-8EE3-A49C412A7B2B</csdk-class-id>
  [Guid("C3892E4E-CECC-4AC1-B2ED-832F13410E41")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IAdmValueReferenceUtils {
    /// <summary>
    /// Escapes special characters in a specified string.
    /// </summary>
    /// <param name="str">String to escape.</param>
    /// <returns>Escaped string.</returns>
    string Escape(string str);
    /// <summary>
    /// Unescapes any escaped characters that were previously escaped.
    /// </summary>
    /// <param name="str">String to unescape.</param>
    /// <returns>Unescaped string.</returns>
    string Unescape(string str);
  }
}
