/*
 * Adds an edit-button flag and child property settings on top of the base section settings for a
 * directory object section. The constructor seeds defaults from a newly constructed element. The
 * ConfigurationObject setter binds the base and then the child to the element. Save creates an
 * element when none is bound, writes the flag, saves the child and then the base. IsModified
 * checks the base, then the flag, then the child against Scope.
 */
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceExchangeSectionSettings : WebInterfaceSectionSettings
    {
        internal bool ShowEditButton { get; set; }
        internal WebInterfaceExchangePropertiesSettings ExchangeProperties { get; set; }

        public WebInterfaceExchangeSectionSettings(string configurationType)
            : base(configurationType)
        {
            Initialize(configurationType);
        }

        private void Initialize(string configurationType)
        {
            // Marks the section as hidden by default; the field comes from the base class.
            hiddenByDefault = true;

            DirectoryObjectExchangeSectionElement exchangeSection = new DirectoryObjectExchangeSectionElement();
            // Taking the default from a new element means an unbound instance starts with the
            // element type's own default.
            ShowEditButton = exchangeSection.ShowEditButton;
            ExchangeProperties = new WebInterfaceExchangePropertiesSettings(configurationType);
            // Scope is passed to ExchangeProperties.IsModified. Nothing in this class loads, saves
            // or copies it, so it keeps this value.
            Scope = WinPropTree.All;
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                DirectoryObjectExchangeSectionElement element =
                    value as DirectoryObjectExchangeSectionElement;

                // The field is assigned before the null check, so a value of the wrong type leaves
                // it null.
                this.configurationObject = element;

                if (element == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(DirectoryObjectExchangeSectionElement));
                    throw new System.InvalidOperationException();
                }
                
                // The base is bound first, then the child gets the element's property sub-element.
                base.ConfigurationObject = value;

                ExchangeProperties.ConfigurationObject = element.ExchangeProperties;
            }
        }

        internal BNode Scope { get; set; }

        public override bool IsModified()
        {
            if (this.configurationObject == null)
            {
                return true;
            }

            // The base is checked before the local flag and child.
            if (base.IsModified())
            {
                return true;
            }

            DirectoryObjectExchangeSectionElement element = (DirectoryObjectExchangeSectionElement)this.ConfigurationObject;

            if (element == null)
            {
                return true;
            }

            if (ShowEditButton != element.ShowEditButton)
            {
                return true;
            }

            return ExchangeProperties.IsModified(Scope);
        }

        public override void Load()
        {
            // Load casts the bound element directly, so it expects ConfigurationObject to have
            // been set.
            DirectoryObjectExchangeSectionElement element = (DirectoryObjectExchangeSectionElement) this.ConfigurationObject;
            ShowEditButton = element.ShowEditButton;
            ExchangeProperties.Load();

            base.Load();
        }

        public override void Save()
        {
            if (this.configurationObject == null)
            {
                // Goes through the property setter so the base and the child are bound to the new
                // element before it is written.
                ConfigurationObject = new DirectoryObjectExchangeSectionElement();
            }
            DirectoryObjectExchangeSectionElement element = (DirectoryObjectExchangeSectionElement)this.ConfigurationObject;
            element.ShowEditButton = ShowEditButton;

            ExchangeProperties.Save();

            base.Save();
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceExchangeSectionSettings settings = copy as WebInterfaceExchangeSectionSettings;
            // Targets of any other type are ignored.
            if (settings == null) return;

            settings.ShowEditButton = ShowEditButton;
            ExchangeProperties.CopyTo(settings.ExchangeProperties);

            base.CopyTo(copy);
        }
    }
}
