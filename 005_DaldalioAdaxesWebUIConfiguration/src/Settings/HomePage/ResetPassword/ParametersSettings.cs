/*
 * Editable form of a reset-password parameters element, holding a default template string and a
 * ResetPasswordConfigurationOptions value. Load reads both from the bound element, using the
 * GetFlagOptions extension for the options. Save writes them back with SetFlagOptions after
 * base.Save. IsModified compares the edited values with the element after checking the base.
 * HPAParametersSettings in this namespace derives from it and passes it the same element.
 */
using System;

using Daldalio.Adaxes.Web.Configuration.ResetPassword;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.ResetPassword
{
    internal class ParametersSettings : WebInterfaceOperationParametersSettings
    {
        ResetPasswordParametersElement configurationObject = null;

        public ParametersSettings(string configurationType)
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
                // A value of the wrong type leaves the field null and goes to the throw helper;
                // the throw after it stops the setter if the helper returns.
                configurationObject = value as ResetPasswordParametersElement;

                if (configurationObject == null)
                {
                    Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ResetPasswordParametersElement));
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Edited template; IsModified compares it with plain string inequality, so null and empty
        /// count as different.
        /// </summary>
        public string DefaultTemplate { get; set; }

        /// <summary>
        /// Options as read through GetFlagOptions, compared and written back as one whole value.
        /// </summary>
        public ResetPasswordConfigurationOptions Options { get; set; }

        /// <summary>
        /// Direct cast, so copying into any other type throws; only the two edited values are
        /// copied, not the bound element.
        /// </summary>
        public override void CopyTo(object copy)
        {
            ParametersSettings setting = (ParametersSettings)copy;

            setting.DefaultTemplate = DefaultTemplate;
            setting.Options = Options;
        }

        /// <summary>
        /// Keeps a default already set by a derived class, such as the home-action element
        /// HPAParametersSettings assigns, and only creates a plain element when none exists.
        /// </summary>
        public override void ResetToDefault()
        {
            if (DefaultConfigurationObject == null)
            {
                DefaultConfigurationObject = new ResetPasswordParametersElement();
            }

            base.ResetToDefault();
        }

        /// <summary>
        /// Needs a bound element. For example, a DefaultTemplate edited from "A" to "B" returns
        /// true even when the options still match.
        /// </summary>
        public override bool IsModified()
        {
            if (base.IsModified())
            {
                return true;
            }

            if (DefaultTemplate != configurationObject.DefaultTemplate)
            {
                return true;
            }

            // Options are recomputed from the element on each call and compared by value.
            ResetPasswordConfigurationOptions options = configurationObject.GetFlagOptions();

            if (Options != options)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs a bound element, since its fields are read without a null check.
        /// </summary>
        public override void Load()
        {
            base.Load();

            DefaultTemplate = configurationObject.DefaultTemplate;
            Options = configurationObject.GetFlagOptions();
        }

        public override void Save()
        {
            // With no bound element, a new empty one is bound through the property so the values
            // below have somewhere to go.
            if (configurationObject == null)
            {
                ConfigurationObject = new ResetPasswordParametersElement();
            }

            if (configurationObject == null)
            {
                Utils.ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ResetPasswordParametersElement));
                throw new InvalidOperationException();
            }

            base.Save();

            configurationObject.DefaultTemplate = DefaultTemplate;
            // Options are written through SetFlagOptions, the counterpart of the GetFlagOptions
            // read in Load.
            configurationObject.SetFlagOptions(Options);
        }
    }
}
