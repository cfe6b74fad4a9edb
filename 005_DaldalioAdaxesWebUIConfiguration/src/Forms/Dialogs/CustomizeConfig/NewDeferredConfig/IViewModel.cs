/*
 * Declares the deferred new configuration view model. Its five members match the NewConfig view
 * model in name and type, but it is a separate interface.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig
{
    internal interface IViewModel: IWinModel
    {
        string ConfigurationType { get; set; }

        long SiteId { get; set; }

        string BaseConfigurationType { get; set; }

        WebsiteInfoItem[] SiteInfos { get; set; }

        ConfigInfoItem[] ConfigInfos { get; set; }
    }
}
