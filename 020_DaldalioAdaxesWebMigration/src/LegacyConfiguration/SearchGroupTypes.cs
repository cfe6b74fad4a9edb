using System;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    ///   Provides bits that specify the types of groups to search for.
    /// </summary>
    [Flags]
    public enum SearchGroupTypes
    {
        /// <summary>
        ///   Specifies that groups of no type should be searched.
        /// </summary>
        None = 0,

        /// <summary>
        ///   Specifies that security groups should be searched.
        /// </summary>
        Security = 1,

        /// <summary>
        ///   Specifies that distribution groups should be searched.
        /// </summary>
        Distribution = 2,

        /// <summary>
        ///   Specifies that both security and distribution groups should be searched.
        /// </summary>
        Both = Security | Distribution
    }
}
