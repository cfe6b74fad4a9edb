/*
 * Describes a checkbox by its default state and by whether it is read-only or hidden. Json.NET
 * builds it through the three-argument constructor.
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class DisplayCheckboxOptions
    {
        private readonly bool defaultValue;
        private readonly bool isReadOnly;
        private readonly bool isHidden;

        /// <summary>
        /// Leaves all three flags false.
        /// </summary>
        public DisplayCheckboxOptions()
        { }

        [JsonConstructor]
        public DisplayCheckboxOptions(bool defaultValue, bool isReadOnly, bool isHidden)
        {
            this.defaultValue = defaultValue;
            this.isReadOnly = isReadOnly;
            this.isHidden = isHidden;
        }

        public bool DefaultValue
        {
            get { return defaultValue; }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
        }

        public bool IsHidden
        {
            get { return isHidden; }
        }
    }
}
