/*
 * Section settings for an Exchange e-mail creation section element, hidden by default. The class
 * adds a type check on the bound element and treats an unbound element as modified. Before saving,
 * it binds a new element when none exists; everything else is left to WebInterfaceSectionSettings.
 */
using System;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceExchangeEmailCreationSectionSettings : WebInterfaceSectionSettings
    {
        public WebInterfaceExchangeEmailCreationSectionSettings(string configurationType)
            : base(configurationType)
        {
            // Marks this section as hidden by default through the base-class field.
            hiddenByDefault = true;
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // The field is inherited; a wrong type goes to the helper, and then
                // InvalidOperationException stops the setter.
                configurationObject = value as DirectoryObjectExchangeEmailCreationSectionElement;

                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectExchangeEmailCreationSectionElement));
                    throw new InvalidOperationException();
                }

                base.ConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            if (configurationObject == null)
            {
                return true;
            }

            return base.IsModified();
        }

        public override void Save()
        {
            if (configurationObject == null)
            {
                // Assigning through the property runs the type check and binds the base before
                // base.Save.
                ConfigurationObject = new DirectoryObjectExchangeEmailCreationSectionElement();
            }

            base.Save();
        }
    }
}
