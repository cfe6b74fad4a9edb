/*
 * Page orientation of an exported document: portrait or landscape.
 */
namespace Daldalio.Adaxes.Web.Core.Export
{
    public enum DocumentOrientation
    {
        Portrait,
        Landscape,
    }
}
