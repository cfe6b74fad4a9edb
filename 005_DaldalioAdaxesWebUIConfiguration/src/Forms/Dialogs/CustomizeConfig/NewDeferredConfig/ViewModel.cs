/*
 * Bindable state of the deferred-configuration dialog. The three editable properties store their
 * value through Set with cached change arguments so bound controls and listeners get notified. The
 * dialog fills the lists once when it builds the model; the view reads the sites and the presenter
 * reads the configuration lists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewDeferredConfig
{
    internal class ViewModel : ViewModelBase, IViewModel, IWinModel
    {
        #region properties

        #region ConfigurationType

        private string configurationType;
        public string ConfigurationType
        {
            get { return configurationType; }
            set { Set(ref configurationType, value, configurationTypeChangedArgs); }
        }

        /// <summary>
        /// Built once from an IViewModel expression and reused on every change of this property.
        /// </summary>
        private static readonly PropertyChangedEventArgs configurationTypeChangedArgs = CreateArgs((IViewModel m) => m.ConfigurationType);
        #endregion ConfigurationType

        #region SiteId

        private long siteId;
        public long SiteId
        {
            get { return siteId; }
            set { Set(ref siteId, value, siteIdChangedArgs); }
        }

        private static readonly PropertyChangedEventArgs siteIdChangedArgs = CreateArgs((IViewModel m) => m.SiteId);
        #endregion SiteId

        #region BaseConfigurationType

        private string baseConfigurationType;
        public string BaseConfigurationType
        {
            get { return baseConfigurationType; }
            set { Set(ref baseConfigurationType, value, baseConfigurationTypeChangedArgs); }
        }

        private static readonly PropertyChangedEventArgs baseConfigurationTypeChangedArgs = CreateArgs((IViewModel m) => m.BaseConfigurationType);
        #endregion BaseConfigurationType

        /// <summary>
        /// Plain properties without change notification; later replacement of these lists is not
        /// signalled to the view or the presenter.
        /// </summary>
        public WebsiteInfoItem[] SiteInfos { get; set; }

        public ConfigInfoItem[] ConfigInfos { get; set; }

        public List<string> DeferredConfigs { get; set; }

        #endregion properties
    }
}
