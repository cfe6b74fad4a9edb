/*
 * Adds a visibility flag to a translation, keeping its inherited language and resource items.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Serialized by hand through IXmlSerializable.
    /// </summary>
    [ComVisible(true)]
    [Guid("2B679CF6-9D5A-5E0C-8619-31A42A89F070")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUITranslation2 : IAdmWebUITranslation
    {
        bool IsVisible { get; set; }

        /// <summary>
        /// Takes no arguments and returns nothing; only this version declares it.
        /// </summary>
        void PingIAdmWebUITranslation2();
    }
}
