/*
 * Declares GridColumnScriptDescriptor, a public class with no members.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class GridColumnScriptDescriptor
    {
    }
}
