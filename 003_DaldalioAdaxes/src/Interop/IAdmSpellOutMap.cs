using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// Words that spell out characters, for example of a generated password.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSpellOutMap
    {
        /// <summary>
        /// The word that spells out the given character (for example in a phonetic alphabet).
        /// </summary>
        string GetWordForChar([In] string chArg);
    }
}
