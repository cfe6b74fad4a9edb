/*
 * Adapts a reset-password operation parameters element for editing by passing the work to a nested
 * ParametersSettings. The ConfigurationObject setter binds that nested object to the element's
 * Parameters child. Load, Save, IsModified and CopyTo then forward to it, so the only editable
 * values are the nested ones.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.ResetPassword;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword
{
    internal sealed class OperationParametersSettings : WebInterfaceOperationParametersSettings
    {
        ResetPasswordOperationParametersElement configurationObject = null;

        /// <summary>
        /// Nested settings created in the constructor; every value this class reports or saves goes
        /// through it.
        /// </summary>
        public ParametersSettings Parameters { get; set; }

        public OperationParametersSettings(string configurationType)
            : base(configurationType)
        {
            Parameters = new ParametersSettings(configurationType);
        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                configurationObject = value as ResetPasswordOperationParametersElement;

                if (configurationObject == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ResetPasswordOperationParametersElement));
                    throw new InvalidOperationException();
                }

                // Rebinding here keeps Parameters pointing at the child of whichever element is
                // currently bound.
                Parameters.ConfigurationObject = configurationObject.Parameters;
            }
        }

        /// <summary>
        /// Sets a fresh operation element as the default before the base reset runs.
        /// </summary>
        public override void ResetToDefault()
        {
            DefaultConfigurationObject = new ResetPasswordOperationParametersElement();

            base.ResetToDefault();
        }

        /// <summary>
        /// Changes are detected only through the nested parameters, that is, their base state,
        /// template and options.
        /// </summary>
        public override bool IsModified()
        {
            if (Parameters.IsModified())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads only the nested settings, which must already be bound through ConfigurationObject.
        /// </summary>
        public override void Load()
        {
            Parameters.Load();
        }

        public override void Save()
        {
            // With no bound element, a new one is created with a Parameters child so the nested
            // Save has a target; it is stored in the field directly, so the setter's type check
            // does not run.
            if (configurationObject == null)
            {
                configurationObject = new ResetPasswordOperationParametersElement();

                if (configurationObject.Parameters == null)
                {
                    configurationObject.Parameters = new ResetPasswordParametersElement();
                }
            }

            // Rebinding before Save makes the nested settings write into this element's child,
            // including one just created above.
            Parameters.ConfigurationObject = configurationObject.Parameters;
            Parameters.Save();
        }

        public override void CopyTo(object copy)
        {
            // Targets of another type are ignored; a missing nested object on the target is
            // created with this instance's ConfigurationType before copying.
            OperationParametersSettings setting = copy as OperationParametersSettings;

            if (setting == null)
            {
                return;
            }

            if (setting.Parameters == null)
            {
                setting.Parameters = new ParametersSettings(ConfigurationType);
            }

            Parameters.CopyTo(setting.Parameters);
        }
    }
}
