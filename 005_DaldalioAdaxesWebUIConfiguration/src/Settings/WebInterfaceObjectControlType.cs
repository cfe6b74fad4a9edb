/*
 * Public enum of four object control kinds; Viewer is 0, the default.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    public enum WebInterfaceObjectControlType
    {
        Viewer,
        Creator,
        Editor,
        RenameControl
    }
}
