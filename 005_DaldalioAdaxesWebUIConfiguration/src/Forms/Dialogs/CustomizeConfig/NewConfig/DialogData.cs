/*
 * Result record of the new-configuration dialog, implementing Base.IData so
 * GenericExecutorForm<DialogData> can carry the chosen type, site id and base type.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewConfig
{
    internal class DialogData : Base.IData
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
