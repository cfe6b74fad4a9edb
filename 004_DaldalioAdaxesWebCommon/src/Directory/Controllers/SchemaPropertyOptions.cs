/*
 * Bit flags for a schema property. For example, MultiValued | ReadOnly gives 0x03,
 * VisibleByDefault alone is 0x10, and None (0) means no flag is set.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    [System.Flags]
    public enum SchemaPropertyOptions
    {
        None                    = 0x00,
        MultiValued             = 0x01,
        ReadOnly                = 0x02,
        AdaxesVirtual           = 0x04,
        AdaxesCalculated        = 0x08,
        VisibleByDefault        = 0x10
    }
}
