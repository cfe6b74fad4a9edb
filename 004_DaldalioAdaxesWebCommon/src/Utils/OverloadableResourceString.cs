namespace Daldalio.Adaxes.Web.Common.Utils
{
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Represents a string resource, that can be overloaded in resx file in specific adaxes configuration by respective key.
    /// </summary>
    public class OverloadableResourceString
    {
        private readonly string key;
        private readonly string value;
        private readonly string overloadedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverloadableResourceString"/> class.
        /// </summary>
        /// <param name="key">The key of the string resource in adaxes configuration.</param>
        /// <param name="value">The default value of the string resource.</param>
        /// <param name="overloadedValue">The overloaded value of the string resource. This value can be used if a help parameter about the specific operation is added.</param>
        public OverloadableResourceString(string key, string value, string overloadedValue)
        {
            // Key and default value must be non-empty; the overloaded value may be null or empty.
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");
            ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

            this.key = key;
            this.value = value;
            this.overloadedValue = overloadedValue;
        }

        /// <summary>
        /// Gets the key of the string resource in adaxes configuration.
        /// </summary>
        /// <value>The resource key.</value>
        public string Key
        {
            get { return this.key; }
        }

        /// <summary>
        /// Gets the default value of the string resource.
        /// </summary>
        /// <value>The resource default value.</value>
        public string Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Gets the overloaded value of the string resource. This value can be used if a help parameter about the specific operation is added.
        /// </summary>
        /// <value>The resource overloaded value.</value>
        public string OverloadedValue
        {
            get { return this.overloadedValue; }
        }
    }
}
