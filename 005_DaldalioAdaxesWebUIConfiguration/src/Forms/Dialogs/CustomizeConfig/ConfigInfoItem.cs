/*
 * Plain record for one configuration entry: a display title, a type key and a flag marking it
 * standard.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig
{
    internal class ConfigInfoItem
    {
        public string Title { get; set; }
        public string Type { get; set; }
        public bool IsStandard { get; set; }
    }
}
