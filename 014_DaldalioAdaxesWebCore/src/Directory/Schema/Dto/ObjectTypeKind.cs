/*
 * Schema class kinds: structural, abstract or auxiliary.
 */
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    public enum ObjectTypeKind
    {
        Structural,
        Abstract,
        Auxiliary
    }
}
