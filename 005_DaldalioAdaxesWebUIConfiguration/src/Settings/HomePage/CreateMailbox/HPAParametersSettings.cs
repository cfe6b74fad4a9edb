/*
 * Extends the create-mailbox parameter settings with a UseDefault flag for the home-page action's
 * parameters element. Each override first lets ParametersSettings handle the shared alias and
 * database fields, then deals with UseDefault. The class keeps its own typed reference to the
 * element in step with the one the base class holds.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage.CreateMailbox
{
    internal sealed class HPAParametersSettings : ParametersSettings
    {
        public HPAParametersSettings(string configurationType) : base(configurationType)
        {
        }

        private CreateExchangeMailboxHomeActionParametersElement configurationObject;
        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // The same element is also passed to the base setter, which casts it to
                // CreateMailboxParametersElement and fails if that cast does not hold. If the
                // cast-failure helper returns, the InvalidOperationException ends the setter.
                configurationObject = value as CreateExchangeMailboxHomeActionParametersElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(CreateExchangeMailboxHomeActionParametersElement));
                    throw new System.InvalidOperationException();
                }
                base.ConfigurationObject = configurationObject;
            }
        }

        public override void CopyTo(object copy)
        {
            var settings = (HPAParametersSettings)copy;
            base.CopyTo(settings);
            settings.UseDefault = this.UseDefault;
        }

        public override void ResetToDefault()
        {
            // Assigned before base.ResetToDefault runs, so the base finds a non-null default and
            // does not replace it with a plain CreateMailboxParametersElement.
            DefaultConfigurationObject = new CreateExchangeMailboxHomeActionParametersElement();
            base.ResetToDefault();
            UseDefault = true;
        }

        public override bool IsModified()
        {
            if (base.IsModified())
                return true;

            // No null check is needed here. The setter assigns this field and the base field
            // together, and base.IsModified already returns true when the base field is null.
            if (UseDefault != configurationObject.UseDefault)
                return true;
            return false;
        }

        public override void Load()
        {
            base.Load();
            UseDefault = configurationObject.UseDefault;
        }

        public override void Save()
        {
            if (configurationObject == null)
            {
                // Assigning through the property setter also hands the new element to the base
                // class, so base.Save writes into that same element.
                ConfigurationObject = new CreateExchangeMailboxHomeActionParametersElement();
            }
            if (configurationObject == null)
            {
                ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                    typeof(CreateExchangeMailboxHomeActionParametersElement));
                throw new System.InvalidOperationException();
            }
            base.Save();
            configurationObject.UseDefault = UseDefault;
        }

        public bool UseDefault { get; set; }

        /// <summary>
        /// The result holds default values but no configuration element, so one must be assigned
        /// before Load is called.
        /// </summary>
        public static HPAParametersSettings CreateDefault(string configurationType)
        {
            var result = new HPAParametersSettings(configurationType);
            result.ResetToDefault();
            return result;
        }
    }
}
