using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// Provides list of attribute aliases.
    /// </summary>
    public interface IAttributeAliasesProvider
    {
        /// <summary>
        /// Returns list of definitions of aliases.
        /// </summary>
        /// <returns>List of alias descriptors.</returns>
        IList<Alias> GetAliasesAttributes();
    }
}
