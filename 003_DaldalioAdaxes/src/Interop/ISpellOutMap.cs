using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Interop
{
    /// <summary>
    /// The .NET view of a spell-out map: words by character, for callers that need not go through COM.
    /// </summary>
    public interface ISpellOutMap
    {
        /// <summary>
        /// The word that spells out the given character.
        /// </summary>
        string GetWordForChar(char chArg);

        /// <summary>
        /// Every character of the map with its word.
        /// </summary>
        IDictionary<char, string> GetAll();
    }
}
