using System;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides bits that specify the scopes of groups to search for.
    /// </summary>
    [Flags]
    public enum SearchGroupScopes
    {
        /// <summary>
        ///   Specifies that groups of no scope should be searched.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Specifies that local groups should be searched.
        /// </summary>
        Local = 1,

        /// <summary>
        ///   Specifies that global groups should be searched.
        /// </summary>
        Global = 2,

        /// <summary>
        ///   Specifies that universal groups should be searched.
        /// </summary>
        Universal = 4
    }
}
