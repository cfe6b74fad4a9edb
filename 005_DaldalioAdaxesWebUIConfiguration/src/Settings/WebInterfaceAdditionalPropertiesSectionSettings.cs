/*
 * Edits the additional-properties section element of a directory object page. The setter stores a
 * typed reference and passes the value on to the base section settings. Save creates an empty
 * element when none was supplied, before the base class writes to it. With no element, IsModified
 * returns true so that such a new element is produced.
 */
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceAdditionalPropertiesSectionSettings : WebInterfaceSectionSettings
    {
        private DirectoryObjectAdditionalPropertiesSectionElement additionalPropertiesSectionElement;

        public WebInterfaceAdditionalPropertiesSectionSettings(string configurationType)
            : base(configurationType)
        {
            // Overrides the inherited hiddenByDefault flag for this section type.
            hiddenByDefault = true;
        }

        public override object ConfigurationObject
        {
            get { return additionalPropertiesSectionElement; }
            set
            {
                additionalPropertiesSectionElement = value as DirectoryObjectAdditionalPropertiesSectionElement;
                if (additionalPropertiesSectionElement == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(DirectoryObjectAdditionalPropertiesSectionElement));

                base.ConfigurationObject = value;
            }
        }

        public override bool IsModified()
        {
            if (additionalPropertiesSectionElement == null)
            {
                return true;
            }
            return base.IsModified();
        }

        public override void Save()
        {
            if (additionalPropertiesSectionElement == null) 
            {
                additionalPropertiesSectionElement = new DirectoryObjectAdditionalPropertiesSectionElement();
                // Writes the inherited field directly, so the property setter and its cast check
                // are bypassed for the new element.
                this.configurationObject = additionalPropertiesSectionElement;
            }
            base.Save();
        }
    }
}
