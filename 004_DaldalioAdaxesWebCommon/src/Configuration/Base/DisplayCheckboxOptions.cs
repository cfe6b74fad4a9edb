/*
 * Holds three boolean flags fixed at construction and marked for runtime serialization.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
    public class DisplayCheckboxOptions
    {
        private readonly bool defaultValue;
        private readonly bool isReadOnly;
        private readonly bool isHidden;

        /// <summary>
        /// Leaves all three flags false.
        /// </summary>
        public DisplayCheckboxOptions()
        {
        }

        /// <summary>
        /// Json.NET builds instances through this constructor, matching JSON property names to its
        /// parameter names, because the get-only properties cannot be set after creation.
        /// </summary>
        [JsonConstructor]
        public DisplayCheckboxOptions(bool defaultValue, bool isReadOnly, bool isHidden)
        {
            this.defaultValue = defaultValue;
            this.isReadOnly = isReadOnly;
            this.isHidden = isHidden;
        }

        public bool DefaultValue
        {
            get
            {
                return defaultValue;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
        }

        public bool IsHidden
        {
            get
            {
                return isHidden;
            }
        }
    }
}
