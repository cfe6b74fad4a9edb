/*
 * COM-visible logical operators for criteria; Or is 0, the default.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Directory.Criteria
{
    [ComVisible( true )]
    public enum LogicalOperator
    {
        Or   = 0,
        And  = 1,
        Not  = 2
    }
}
