
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Base of the settings classes: holds the configuration object and its default, and gives
    /// the derived classes the members they extend with base calls.
    /// </summary>
    internal abstract class WebInterfaceSettingsImpl : IWebInterfaceSettings
    {
        private readonly string configurationType;
        private object configurationObject;
        private object defaultConfigurationObject;

        protected WebInterfaceSettingsImpl(string configurationType)
        {
            this.configurationType = configurationType;
        }

        public string ConfigurationType
        {
            get { return this.configurationType; }
        }

        public virtual object ConfigurationObject
        {
            get { return this.configurationObject; }
            set { this.configurationObject = value; }
        }

        public virtual object DefaultConfigurationObject
        {
            get { return this.defaultConfigurationObject; }
            set { this.defaultConfigurationObject = value; }
        }

        public virtual bool IsModified()
        {
            return false;
        }

        public virtual void Load()
        {
        }

        public virtual void Save()
        {
        }

        public virtual void CopyTo(object copy)
        {
        }

        /// <summary>
        /// Loads the values of the default object while the settings stay bound to their own
        /// configuration object, so the next Save writes the defaults there.
        /// </summary>
        public virtual void ResetToDefault()
        {
            object defaultObject = this.DefaultConfigurationObject;
            if (defaultObject == null)
            {
                return;
            }

            object current = this.ConfigurationObject;
            this.ConfigurationObject = defaultObject;
            this.Load();
            if (current != null)
            {
                this.ConfigurationObject = current;
            }
        }
    }
}
