using System;

namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Describes flags of an AD property (AdmObject attribute).
/// </summary>
[Flags]
enum ADPropertyFlags
{
    /// <summary>
    /// The LoadByDefault value.
    /// </summary>
    LoadByDefault = 0x1,

    /// <summary>
    /// The HasGetter value.
    /// </summary>
    HasGetter = 0x2,

    /// <summary>
    /// The HasSetter value.
    /// </summary>
    HasSetter = 0x4,

    /// <summary>
    /// The ForceReturnMultiValues value.
    /// </summary>
    ForceReturnMultiValues = 0x8
}
