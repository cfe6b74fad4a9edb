/*
 * Edits a home-page action that modifies Office 365 properties. It pairs the target-object
 * home-action settings of the base class with a nested WebInterfaceO365PropertiesSettings for the
 * action's Parameters element. Load, Save and IsModified handle the nested settings first and then
 * the base class; CopyTo runs the base first.
 */
using System;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.O365
{
    internal class HPASettings : WebInterfaceTargetObjectHomeActionSettings
    {
        private ModifyO365PropertiesHomeActionElement configurationObject;

        public HPASettings(string configurationType) : base(configurationType)
        {
            // Created here so the property is non-null before ConfigurationObject is set or before
            // CopyTo reads it from a copy.
            ParametersSettings = new WebInterfaceO365PropertiesSettings(configurationType);
        }

        public WebInterfaceO365PropertiesSettings ParametersSettings { get; set; }

        public override object ConfigurationObject
        {
            get { return configurationObject; }
            set
            {
                configurationObject = value as ModifyO365PropertiesHomeActionElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ModifyO365PropertiesHomeActionElement));
                    throw new System.InvalidOperationException();
                }
                // The nested settings are pointed at the element's Parameters before the base
                // setter runs, so both halves work on the same element.
                ParametersSettings.ConfigurationObject = configurationObject.Parameters;
                base.ConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            if (configurationObject == null)
            {
                return true;
            }

            if (ParametersSettings.IsModified())
            {
                return true;
            }

            return base.IsModified();
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            ParametersSettings.Load();
            base.Load();
        }

        public override void Save()
        {
            if (ConfigurationObject == null)
            {
                // The property setter also hands the new element's Parameters to the nested
                // settings, which the ParametersSettings.Save call below depends on.
                ConfigurationObject = new ModifyO365PropertiesHomeActionElement();
            }

            ParametersSettings.Save();
            base.Save();
        }

        public override void CopyTo(object copy)
        {
            base.CopyTo(copy);
            HPASettings hpa = (HPASettings)copy;
            // Writes into the copy's own nested settings, which its constructor created.
            ParametersSettings.CopyTo(hpa.ParametersSettings);
        }
    }
}
