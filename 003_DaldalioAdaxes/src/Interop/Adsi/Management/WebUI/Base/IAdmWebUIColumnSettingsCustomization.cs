/*
 * Wraps column settings with an override flag; the value type IAdmColumnSettings comes from the
 * imported Utils namespace, and both members are read-write.
 */
using Daldalio.Adaxes.Interop.Adsi.Utils;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains customized settings for a column.
    /// </summary>
    [ComVisible(true)]
    [Guid("CA381F82-3323-51C4-880F-3D4B80F8EB5B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIColumnSettingsCustomization
    {
        bool OverrideDefaults { get; set; }

        IAdmColumnSettings CustomizedValue { get; set; }
    }
}
