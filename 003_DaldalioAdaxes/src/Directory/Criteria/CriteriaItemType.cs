/*
 * Kinds of criteria item; Simple is 0, the default value.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Directory.Criteria
{
    [ComVisible( true )]
    public enum CriteriaItemType
    {
        Simple   = 0,
        Compound = 1,
        Advanced = 2
    }
}
