/*
 * Keeps editable copies of the create-mailbox parameters (alias and target database) and moves
 * them to and from a CreateMailboxParametersElement. Load reads values from the element, Save
 * writes them back, IsModified compares the two, CopyTo clones the values into another instance
 * and ResetToDefault sets fixed defaults. An element must be assigned through ConfigurationObject
 * before Load, while Save creates one when none is set. In both Load and Save, an empty alias that
 * is not in use is replaced with the element class's default alias.
 */
using System;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.CreateMailbox
{
    internal class ParametersSettings : WebInterfaceSettingsImpl,
        ISpecialParametersSettings
    {

        public ParametersSettings(string configurationType)
            : base(configurationType)
        {
        }

        CreateMailboxParametersElement configurationObject;
        public override object ConfigurationObject
        {
            get { return configurationObject; }
            set
            {

                // Any value that is not a CreateMailboxParametersElement, null included, sets the
                // field to null and goes to the cast-failure helper. If that helper returns, an
                // InvalidOperationException is thrown.
                configurationObject = value as CreateMailboxParametersElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(CreateMailboxParametersElement));
                    throw new System.InvalidOperationException();
                }
            }
        }

        public override bool IsModified()
        {
            // A missing element counts as modified.
            if (configurationObject == null)
            {
                return true;
            }
            CreateMailboxParametersElement configObj = configurationObject;

            if (AliasUseValue != configObj.Alias.UseValue)
            {
                return true;
            }

            // The alias text only matters while AliasUseValue is true. When it is false, differing
            // alias strings still report no change.
            if (AliasUseValue && Alias != configObj.Alias.Value)
            {
                return true;
            }

            if (AliasHideFromUI != configObj.Alias.HideFromUI)
            {
                return true;
            }

            if (TargetDbId != configObj.TargetDB.Id)
            {
                return true;
            }

            if (TargetDbSelectOption != configObj.TargetDB.SelectOption)
            {
                return true;
            }

            if (TargetDbHideFromUI != configObj.TargetDB.HideFromUI)
            {
                return true;
            }

            if (TargetDbUseValue != configObj.TargetDB.UseValue)
            {
                return true;
            }   

            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
            CreateMailboxParametersElement configObj = configurationObject;

            Alias = configObj.Alias.Value;
            AliasHideFromUI = configObj.Alias.HideFromUI;
            AliasUseValue = configObj.Alias.UseValue;

            // This step writes the default alias into the element itself, so Load changes the
            // element when the stored alias is empty and unused. Save below applies the same rule.
            if (!AliasUseValue && string.IsNullOrEmpty(Alias))
            {
                Alias = CreateMailboxParametersElement.AliasDefaultValue;
                configObj.Alias.Value = CreateMailboxParametersElement.AliasDefaultValue; 
            }

            TargetDbId = configObj.TargetDB.Id;
            TargetDbSelectOption = configObj.TargetDB.SelectOption;
            TargetDbHideFromUI = configObj.TargetDB.HideFromUI;
            TargetDbUseValue = configObj.TargetDB.UseValue;
        }

        public override void Save()
        {
            // This reads the virtual property, so a subclass override is consulted. A subclass
            // whose setter demands a derived element would reject the plain element created here,
            // and the home-action subclass creates its own element before calling this method.
            if (ConfigurationObject == null)
            {
                ConfigurationObject = new CreateMailboxParametersElement();
            }

            CreateMailboxParametersElement configObj =
                configurationObject;

            configObj.Alias.Value = Alias;
            configObj.Alias.HideFromUI = AliasHideFromUI;
            configObj.Alias.UseValue = AliasUseValue;

            if (!AliasUseValue && string.IsNullOrEmpty(Alias))
            {
                Alias = CreateMailboxParametersElement.AliasDefaultValue;  
                configObj.Alias.Value = CreateMailboxParametersElement.AliasDefaultValue; 
            }

            configObj.TargetDB.Id = TargetDbId;
            configObj.TargetDB.SelectOption = TargetDbSelectOption;
            configObj.TargetDB.HideFromUI = TargetDbHideFromUI;
            configObj.TargetDB.UseValue = TargetDbUseValue;
        }

        public override void CopyTo(object copy)
        {
            // A direct cast, so a copy of another type throws InvalidCastException. The
            // configuration element reference itself is not copied.
            ParametersSettings settings = (ParametersSettings)copy;

            settings.Alias = Alias;
            settings.AliasHideFromUI = AliasHideFromUI;
            settings.AliasUseValue = AliasUseValue;
            settings.TargetDbId = TargetDbId;
            settings.TargetDbSelectOption = TargetDbSelectOption;
            settings.TargetDbHideFromUI = TargetDbHideFromUI;
            settings.TargetDbUseValue = TargetDbUseValue;
        }

        public override void ResetToDefault()
        {
            // A default element is created only when none is set, so a subclass that assigns a
            // more specific default before calling here keeps it.
            if (DefaultConfigurationObject == null)
            {
                DefaultConfigurationObject = new CreateMailboxParametersElement();
            }

            base.ResetToDefault();
            Alias = "%username%";
            AliasHideFromUI = false;
            AliasUseValue = false;
            TargetDbId = string.Empty;
            TargetDbSelectOption = StorageSelectOption.Auto;
            TargetDbHideFromUI = false;
            TargetDbUseValue = false;
        }

        public string Alias { get; set; }

        public bool AliasHideFromUI { get; set; }

        public bool AliasUseValue { get; set; } 

        public string TargetDbId { get; set; }

        public StorageSelectOption TargetDbSelectOption { get; set; }

        public bool TargetDbHideFromUI { get; set; }

        public bool TargetDbUseValue { get; set; }


    }
}
