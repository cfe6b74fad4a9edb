/*
 * Editable form of an Exchange task operation's parameters: eight boolean switches for the
 * Exchange actions plus three nested settings objects. The nested objects hold create-mailbox
 * parameters, move-mailbox parameters and Exchange property values. The ConfigurationObject setter
 * binds each nested object to the matching child of the element, so Load, Save and IsModified pass
 * work to them and then handle the switches. Save rebinds the children before writing, so nested
 * values and switches end up in the same element, including one Save creates. CopyTo follows the
 * same pattern, creating missing nested objects on the target first.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.CreateMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.MoveMailbox;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceExchangeTaskOperationParametersSettings : WebInterfaceOperationParametersSettings
    {
        #region Constructor

        /// <summary>
        /// All three nested objects are created here with the same configuration type, so none is
        /// null unless replaced through its property.
        /// </summary>
        public WebInterfaceExchangeTaskOperationParametersSettings(string confType)
            : base(confType)
        {
            CreateMailboxProperties = new HomePage.CreateMailbox.ParametersSettings(confType);

            MoveMailboxProperties = new HomePage.MoveMailbox.ParametersSettings(confType);

            ExchangeProperties = new WebInterfaceExchangePropertiesSettings(confType);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each switch is read in Load, written in Save, compared in IsModified and copied in
        /// CopyTo; a new switch needs all four places.
        /// </summary>
        public bool CreateMailbox { get; set; }

        public bool MoveMailbox { get; set; }

        public bool DeleteMailbox { get; set; }

        public bool EstablishEmailAddress { get; set; }

        public bool EstablishEmailAddressOnGroup { get; set; }

        public bool DeleteEmailAddresses { get; set; }

        public bool RemoveExchangeAttributes { get; set; }

        public bool EditExchangeProperties { get; set; }


        /// <summary>
        /// The nested settings below are bound by ConfigurationObject to the element's children of
        /// the same names.
        /// </summary>
        public HomePage.CreateMailbox.ParametersSettings CreateMailboxProperties { get; set; }

        public HomePage.MoveMailbox.ParametersSettings MoveMailboxProperties { get; set; }

        public WebInterfaceExchangePropertiesSettings ExchangeProperties { get; set; }

        #endregion

        #region Override

        private ExchangeTaskOperationParametersElement configurationObject = null;

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // A wrong type is reported and InvalidOperationException stops the setter before
                // any nested object is bound.
                configurationObject = value as ExchangeTaskOperationParametersElement;

                if (configurationObject == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ExchangeTaskOperationParametersElement));
                    throw new InvalidOperationException();
                }

                CreateMailboxProperties.ConfigurationObject = configurationObject.CreateMailboxProperties;
                MoveMailboxProperties.ConfigurationObject = configurationObject.MoveMailboxProperties;

                // The ExchangeProperties setter throws when the element's ExchangeProperties child
                // is null or of another type.
                ExchangeProperties.ConfigurationObject = configurationObject.ExchangeProperties;
            }
        }

        /// <summary>
        /// Sets a fresh operation element as the default before the base reset runs.
        /// </summary>
        public override void ResetToDefault()
        {
            DefaultConfigurationObject = new ExchangeTaskOperationParametersElement();

            base.ResetToDefault();
        }

        /// <summary>
        /// Nested objects are checked first, then the switches, and the first difference returns
        /// true. A bound element is needed, since the switches are read without a null check.
        /// Example: with nested values unchanged and only DeleteMailbox edited from false to true,
        /// every earlier check passes and the DeleteMailbox check returns true.
        /// </summary>
        public override bool IsModified()
        {
            if (CreateMailboxProperties.IsModified())
            {
                return true;
            }

            if (MoveMailboxProperties.IsModified())
            {
                return true;
            }

            // Uses the full, unscoped comparison of the Exchange property values.
            if (ExchangeProperties.IsModified())
            {
                return true;
            }

            if (configurationObject.EditExchangeProperties != EditExchangeProperties)
            {
                return true;
            }

            if (configurationObject.RemoveExchangeAttributes != RemoveExchangeAttributes)
            {
                return true;
            }

            if (configurationObject.DeleteEmailAddresses != DeleteEmailAddresses)
            {
                return true;
            }

            if (configurationObject.EstablishEmailAddressOnGroup != EstablishEmailAddressOnGroup)
            {
                return true;
            }

            if (configurationObject.EstablishEmailAddress != EstablishEmailAddress)
            {
                return true;
            }

            if (configurationObject.MoveMailbox != MoveMailbox)
            {
                return true;
            }

            if (configurationObject.DeleteMailbox != DeleteMailbox)
            {
                return true;
            }

            if (configurationObject.CreateMailbox != CreateMailbox)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Nested objects load first, each from the child bound by ConfigurationObject; the
        /// switches then come straight from the element, so ConfigurationObject must be set
        /// beforehand.
        /// </summary>
        public override void Load()
        {
            CreateMailboxProperties.Load();
            MoveMailboxProperties.Load();
            ExchangeProperties.Load();

            EditExchangeProperties = configurationObject.EditExchangeProperties;

            RemoveExchangeAttributes = configurationObject.RemoveExchangeAttributes;
            DeleteEmailAddresses = configurationObject.DeleteEmailAddresses;
            EstablishEmailAddressOnGroup = configurationObject.EstablishEmailAddressOnGroup;
            EstablishEmailAddress = configurationObject.EstablishEmailAddress;

            MoveMailbox = configurationObject.MoveMailbox;
            DeleteMailbox = configurationObject.DeleteMailbox;
            CreateMailbox = configurationObject.CreateMailbox;
        }

        public override void Save()
        {
            // When nothing is bound, a new element is created and any null child is filled in, so
            // the rebinding below never passes null to a nested setter.
            if (configurationObject == null)
            {
                configurationObject = new ExchangeTaskOperationParametersElement();

                if (configurationObject.CreateMailboxProperties == null)
                {
                    configurationObject.CreateMailboxProperties = new CreateMailboxParametersElement();
                }

                if (configurationObject.MoveMailboxProperties == null)
                {
                    configurationObject.MoveMailboxProperties = new MoveMailboxParametersElement();
                }

                if (configurationObject.ExchangeProperties == null)
                {
                    configurationObject.ExchangeProperties = new ExchangePropertiesElement();
                }
            }

            // Rebinding before each nested Save makes it write into this element's children,
            // including those just created.
            CreateMailboxProperties.ConfigurationObject = configurationObject.CreateMailboxProperties;
            CreateMailboxProperties.Save();

            MoveMailboxProperties.ConfigurationObject = configurationObject.MoveMailboxProperties;
            MoveMailboxProperties.Save();

            ExchangeProperties.ConfigurationObject = configurationObject.ExchangeProperties;
            ExchangeProperties.Save();

            configurationObject.EditExchangeProperties = EditExchangeProperties;

            configurationObject.RemoveExchangeAttributes = RemoveExchangeAttributes;
            configurationObject.DeleteEmailAddresses = DeleteEmailAddresses;
            configurationObject.EstablishEmailAddressOnGroup = EstablishEmailAddressOnGroup;
            configurationObject.EstablishEmailAddress = EstablishEmailAddress;

            configurationObject.MoveMailbox = MoveMailbox;
            configurationObject.DeleteMailbox = DeleteMailbox;
            configurationObject.CreateMailbox = CreateMailbox;
        }
        /// <summary>
        /// Targets of another type are ignored. Missing nested objects on the target are created
        /// with this instance's ConfigurationType, and each nested CopyTo then fills them rather
        /// than sharing references.
        /// </summary>
        public override void CopyTo(object copy)
        {
            WebInterfaceExchangeTaskOperationParametersSettings settings = copy as WebInterfaceExchangeTaskOperationParametersSettings;

            if (settings == null)
            {
                return;
            }

            if (settings.CreateMailboxProperties == null)
            {
                settings.CreateMailboxProperties = new HomePage.CreateMailbox.ParametersSettings(ConfigurationType);
            }

            CreateMailboxProperties.CopyTo(settings.CreateMailboxProperties);

            if (settings.MoveMailboxProperties == null)
            {
                settings.MoveMailboxProperties = new HomePage.MoveMailbox.ParametersSettings(ConfigurationType);
            }

            MoveMailboxProperties.CopyTo(settings.MoveMailboxProperties);

            if (settings.ExchangeProperties == null)
            {
                settings.ExchangeProperties = new WebInterfaceExchangePropertiesSettings(ConfigurationType);
            }

            ExchangeProperties.CopyTo(settings.ExchangeProperties);

            settings.EditExchangeProperties = EditExchangeProperties;

            settings.RemoveExchangeAttributes = RemoveExchangeAttributes;
            settings.DeleteEmailAddresses = DeleteEmailAddresses;
            settings.EstablishEmailAddressOnGroup = EstablishEmailAddressOnGroup;
            settings.EstablishEmailAddress = EstablishEmailAddress;

            settings.MoveMailbox = MoveMailbox;
            settings.DeleteMailbox = DeleteMailbox;
            settings.CreateMailbox = CreateMailbox;
        }

        #endregion
    }
}
