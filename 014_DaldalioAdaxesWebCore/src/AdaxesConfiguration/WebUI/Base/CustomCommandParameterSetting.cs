/*
 * Settings for one custom command parameter: an id, an override flag, a default value, and
 * read-only and visibility flags. The constructor sets all of them once, and afterwards they are
 * only read.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class CustomCommandParameterSetting
    {
        private string id;
        private bool isOverridden;
        /// <summary>
        /// Holds the reference passed in, with no copy or check; null is stored as is.
        /// </summary>
        private ParameterBaseValue defaultValue;
        private bool isReadonly;
        private bool isVisible;

        public CustomCommandParameterSetting(
            string id,
            bool isOverridden,
            ParameterBaseValue defaultValue,
            bool isReadonly,
            bool isVisible)
        {
            // No argument is validated, so a null id is stored and returned by Id.
            this.id = id;
            this.isOverridden = isOverridden;
            this.defaultValue = defaultValue;
            this.isReadonly = isReadonly;
            this.isVisible = isVisible;
        }

        public string Id
        {
            get { return this.id; }
        }

        public bool IsOverridden
        {
            get { return this.isOverridden; }
        }

        public ParameterBaseValue DefaultValue
        {
            get { return this.defaultValue; }
        }

        public bool IsReadonly
        {
            get { return this.isReadonly; }
        }

        public bool IsVisible
        {
            get { return this.isVisible; }
        }
    }
}
