/*
 * Result record built by NewDeferredConfigDialog.GetDialogData from the view model: the trimmed
 * new configuration type, the chosen site id and the base type.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig
{
    internal class DialogData
    {
        public string ConfigurationType
        {
            get;
            set;
        }

        public long SiteId
        {
            get;
            set;
        }

        public string BaseConfigurationType
        {
            get;
            set;
        }
    }
}
