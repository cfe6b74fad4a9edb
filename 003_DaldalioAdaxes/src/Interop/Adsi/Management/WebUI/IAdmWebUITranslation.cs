/*
 * Describes one language's translation: a language string and an array of resource items. Each
 * item is a keyed string with a comment, and the array is set as a whole.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Serialized by hand through IXmlSerializable.
    /// </summary>
    [ComVisible(true)]
    [Guid("296D1F26-8837-5975-ACEF-11E82644AB6C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITranslation
    {
        string Language { get; set; }

        IAdmWebUITranslationItem[] ResourceItems { get; set; }
    }
}
