/*
 * Holds one parameter's id, override flag, default value and two display flags, all set by the
 * constructor. No member of this class changes them afterwards, even though the fields are not
 * readonly.
 */
using Daldalio.Adaxes.Web.Common.Parameters;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    public class CustomCommandParameterSetting
    {
        private string id;
        private bool isOverridden;
        private ParameterBaseValue defaultValue;
        private bool isReadonly;
        private bool isVisible;

        /// <summary>
        /// Stores every argument as given; id and defaultValue may be null, and nothing ties the
        /// two display flags to isOverridden.
        /// </summary>
        public CustomCommandParameterSetting(string id, bool isOverridden, ParameterBaseValue defaultValue, bool isReadonly, bool isVisible)
        {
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
