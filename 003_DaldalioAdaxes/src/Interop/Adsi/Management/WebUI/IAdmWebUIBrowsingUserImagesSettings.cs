using System;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
  /// <summary>
  /// The GUID and member order form this dual COM interface's contract; changing either, or
  /// removing the obsolete properties, breaks compiled COM clients.
  /// </summary>
  [System.Runtime.InteropServices.Guid("099F661C-C4FC-4250-9B22-E6B4A78672F1")]
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmWebUIBrowsingUserImagesSettings
  {
    bool DisplayInGridEnabled { get; set; }

    /// <remarks>
    /// The property is deprecated. It has no effect now.
    /// </remarks>
    [Obsolete("The property has no effect now.")]
    int ImageWidth { get; set; }

    /// <remarks>
    /// The property is deprecated. It has no effect now.
    /// </remarks>
    [Obsolete("The property has no effect now.")]
    int ImageHeight { get; set; }

    bool CustomUserImagePropertyEnabled { get; set; }

    string CustomUserImageProperty { get; set; }
  }
}
