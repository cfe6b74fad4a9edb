/*
 * Combinable bit flags for parts of an exported document; for example Table | Chart | TotalCount
 * gives 1 + 2 + 16 = 19.
 */
using System;


namespace Daldalio.Adaxes.Web.Core.Export
{
    [Flags]
    public enum DocumentContent
    {
        None = 0,
        Table = 1,
        Chart = 2,
        DateGenerated = 4,
        ScopeAndParams = 8,
        TotalCount = 16,
        ReportDescription = 32,
        DirectoryObjects = 64,
        ObjectTypeGroups = 128,
    }
}
