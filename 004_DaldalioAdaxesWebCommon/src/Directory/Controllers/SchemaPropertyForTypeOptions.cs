/*
 * Flags for a schema property in the context of one object type; the values can be combined
 * bitwise.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    [System.Flags]
    public enum SchemaPropertyForTypeOptions
    {
        None                = 0x00,
        Required            = 0x01,
        IsRdn               = 0x02
    }
}
