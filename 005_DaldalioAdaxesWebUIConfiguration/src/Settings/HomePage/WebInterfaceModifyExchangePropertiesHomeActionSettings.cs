/*
 * Editable form of a modify-Exchange-properties home action: a recipient type plus a set of
 * Exchange property values, on top of the target-object settings the base class handles. Load and
 * Save move both values between the bound element and this object, copying properties with
 * WinPropTree.Copy, and then call the base. IsModified compares the recipient type, then the
 * properties within the subset ControlDataBuilder.GetSubset returns for that type, and then defers
 * to the base.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.ExchangeProperties;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
    internal class WebInterfaceModifyExchangePropertiesHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
    {
        ModifyExchangePropertiesHomeActionElement configurationObject = null;

        public RecipientType RecipientType { get; set; }
        /// <summary>
        /// Owned instance created in the constructor; Load, Save and CopyTo copy into it rather
        /// than replacing it.
        /// </summary>
        public ExchangePropertiesElement ExchangeProperties { get; set; }

        public WebInterfaceModifyExchangePropertiesHomeActionSettings(string configurationType)
            : base(configurationType)
        {
            ExchangeProperties = new ExchangePropertiesElement();
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // On a wrong type the throw helper is called and the setter returns without
                // updating the base, leaving this field null.
                configurationObject = value as ModifyExchangePropertiesHomeActionElement;

                if (configurationObject == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ModifyExchangePropertiesHomeActionElement));
                    return;
                }

                base.ConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            ModifyExchangePropertiesHomeActionElement element = configurationObject;

            if (element == null)
            {
                return true;
            }

            // The recipient type is checked first because it also decides which properties are
            // compared below.
            if (RecipientType != element.RecipientType)
            {
                return true;
            }

            // Only properties in the subset for the current recipient type are compared, so
            // differences outside it are not reported.
            BNode binder = ControlDataBuilder.GetSubset(RecipientType);
            if (!WinPropTree.IsEqual(binder, ExchangeProperties, element.ExchangeProperties))
            {
                return true;
            }

            if (base.IsModified())
            {
                return true;
            }

            return false;
        }
        public override void Load()
        {
            // With no bound element, the throw helper is called and Load returns without changing
            // any values.
            if (configurationObject == null)
            {
                Utils.ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
                return;
            }

            RecipientType = configurationObject.RecipientType;
            // Properties are copied into the existing ExchangeProperties object; the base then
            // loads the target-object values.
            WinPropTree.Copy(configurationObject.ExchangeProperties, ExchangeProperties);

            base.Load();
        }

        public override void Save()
        {
            // A new element is also bound to the base, so base.Save writes the target-object
            // values into the same element.
            if (configurationObject == null)
            {
                configurationObject = new ModifyExchangePropertiesHomeActionElement();
                base.ConfigurationObject = configurationObject;
            }

            configurationObject.RecipientType = RecipientType;
            WinPropTree.Copy(ExchangeProperties, configurationObject.ExchangeProperties);

            base.Save();
        }

        public override void CopyTo(object copy)
        {
            // The base copies its part first; a target of another type then gets no recipient type
            // or properties.
            base.CopyTo(copy);

            WebInterfaceModifyExchangePropertiesHomeActionSettings setting = copy as WebInterfaceModifyExchangePropertiesHomeActionSettings;

            if (setting == null)
            {
                return;
            }

            setting.RecipientType = RecipientType;

            WinPropTree.Copy(ExchangeProperties, setting.ExchangeProperties);
        }
    }
}
