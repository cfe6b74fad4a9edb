/*
 * Editable settings for a reset-password home action's parameters element. They extend
 * ParametersSettings, which holds the default template and options, with a single UseDefault flag.
 * The ConfigurationObject setter passes the same element to the base class, so Load, Save and
 * IsModified on both levels read and write one element, and that element must pass both classes'
 * type checks. Load copies element values into the properties, Save writes them back, and
 * IsModified compares the two. ResetToDefault sets a fresh default element and turns UseDefault
 * on.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Configuration.Home;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword
{
    internal sealed class HPAParametersSettings : ParametersSettings
    {
        /// <summary>
        /// Typed reference to the bound element; it is set only through ConfigurationObject, which
        /// rejects anything that is not a ResetPasswordHomeActionParametersElement.
        /// </summary>
        ResetPasswordHomeActionParametersElement configurationObject = null;
        public HPAParametersSettings(string configurationType)
            : base(configurationType)
        {

        }

        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // A failed cast leaves null here and goes to the throw helper; the throw after it
                // stops the setter if the helper returns.
                configurationObject = value as ResetPasswordHomeActionParametersElement;

                if (configurationObject == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ResetPasswordHomeActionParametersElement));
                    throw new InvalidOperationException();
                }

                // Passing the same instance to the base lets its Load, Save and IsModified work on
                // this element's template and option values.
                base.ConfigurationObject = configurationObject;
            }
        }

        /// <summary>
        /// Edited copy of the element's UseDefault flag; Load moves it in and Save moves it out.
        /// </summary>
        public bool UseDefault { get; set; }

        /// <summary>
        /// Direct cast, so a copy of any other type throws InvalidCastException; the base copies
        /// template and options before the flag is added.
        /// </summary>
        public override void CopyTo(object copy)
        {
            HPAParametersSettings setting = (HPAParametersSettings)copy;

            base.CopyTo(setting);

            setting.UseDefault = UseDefault;
        }

        /// <summary>
        /// The default element must be assigned before base.ResetToDefault, because that base only
        /// creates a plain ResetPasswordParametersElement when no default is set yet; UseDefault
        /// then ends up true.
        /// </summary>
        public override void ResetToDefault()
        {
            DefaultConfigurationObject = new ResetPasswordHomeActionParametersElement();

            base.ResetToDefault();

            UseDefault = true;
        }

        /// <summary>
        /// Base values are checked first. This needs a bound element, since configurationObject is
        /// read without a null check.
        /// </summary>
        public override bool IsModified()
        {
            if (base.IsModified())
            {
                return true;
            }

            if (UseDefault != configurationObject.UseDefault)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The base fills template and options first, then the flag is read from the same bound
        /// element.
        /// </summary>
        public override void Load()
        {
            base.Load();

            UseDefault = configurationObject.UseDefault;
        }

        /// <summary>
        /// Assigning through the property rather than the field also binds the new element to the
        /// base, so base.Save writes into it.
        /// </summary>
        public override void Save()
        {
            if (configurationObject == null)
            {
                ConfigurationObject = new ResetPasswordHomeActionParametersElement();
            }

            if (configurationObject == null)
            {
                Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ResetPasswordHomeActionParametersElement));
                throw new InvalidOperationException();
            }

            base.Save();

            configurationObject.UseDefault = UseDefault;
        }

        /// <summary>
        /// Returns settings that are already reset, with UseDefault true and a fresh default
        /// element; nothing is bound for Load until ConfigurationObject is assigned.
        /// </summary>
        public static HPAParametersSettings CreateDefault(string configurationType)
        {
            HPAParametersSettings settings = new HPAParametersSettings(configurationType);
            settings.ResetToDefault();
            return settings;
        }
    }
}
