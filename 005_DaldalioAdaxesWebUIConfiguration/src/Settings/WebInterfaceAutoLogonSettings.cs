/*
 * Keeps a single Enabled flag for automatic logon, bound to an AutoLogonElement. Load copies the
 * flag from the element, Save writes it back and IsModified compares the two. Each of these needs
 * a bound element and goes through the null-check helper first.
 */
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceAutoLogonSettings : WebInterfaceSettingsImpl
    {
        AutoLogonElement configurationObject;

        public WebInterfaceAutoLogonSettings(string configurationType)
            : base(configurationType)
        {
        }

        public override object ConfigurationObject
        {
            get
            {
                return this.configurationObject;
            }
            set
            {
                // Null and a value of another type both become null and are passed to the cast
                // helper.
                this.configurationObject = value as AutoLogonElement;
                if (this.configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(AutoLogonElement));
                }
            }
        }

        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            // The flag is the only value compared, so this is a single equality test.
            bool isModified = 
                this.Enabled != configurationObject.Enabled;

            return isModified;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            this.Enabled = configurationObject.Enabled;
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            configurationObject.Enabled = this.Enabled;
        }

        public override void CopyTo(object copy)
        {
        }

        /// <summary>
        /// Holds the value between Load and Save; it is false until Load runs.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
