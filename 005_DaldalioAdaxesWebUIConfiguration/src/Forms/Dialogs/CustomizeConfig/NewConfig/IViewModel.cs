/*
 * Declares the new configuration dialog view model: the chosen configuration type, site id and
 * base type, plus the WebsiteInfoItem and ConfigInfoItem arrays it carries.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewConfig
{
    internal interface IViewModel : IWinModel
    {
        string ConfigurationType { get; set; }

        long SiteId { get; set; }

        string BaseConfigurationType { get; set; }

        WebsiteInfoItem[] SiteInfos { get; set; }

        ConfigInfoItem[] ConfigInfos { get; set; }
    }
}
