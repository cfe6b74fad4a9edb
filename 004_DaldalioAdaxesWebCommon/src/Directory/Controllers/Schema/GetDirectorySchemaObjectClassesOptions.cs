/*
 * Bit flags for retrieving object classes; Properties is the only non-zero flag.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers.Schema
{
    [Flags]
    public enum GetDirectorySchemaObjectClassesOptions
    {
        None =          0x00000000,
        Properties =    0x00000001,
    }
}
