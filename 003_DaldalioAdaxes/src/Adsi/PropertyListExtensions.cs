namespace Daldalio.Adaxes.Adsi
{
    using Interop;
    using Interop.Adsi.Cache;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Provides extension methods for the
    /// <see cref="IADsPropertyList"/> class.
    /// </summary>
    public static class PropertyListExtensions
    {
        /// <summary>
        /// The only COM error turned into a null result; every other COMException propagates to the
        /// caller.
        /// </summary>
        private const int E_ADS_PROPERTY_NOT_FOUND = unchecked((int)0x8000500D);

        /// <summary>
        /// Gets the all values of the given property. 
        /// The values are obtained from the raw data.
        /// </summary>
        /// <typeparam name="T">The property value type.</typeparam>
        /// <param name="instance">
        /// An instance of the object. It cannot be null.
        /// </param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The values of the property.</returns>
        public static T[] GetPropertyValues<T>(
            this IADsPropertyList instance,
            string propertyName)
        {
            ExceptionHelper.ThrowIfNull(instance, "instance");
            ExceptionHelper.ThrowIfNull(propertyName, "propertyName");

            try
            {
                T[] values = AdsPropertyEntry.ExtractRawValues<T>(
                    (IADsPropertyEntry)instance.Item(propertyName), false);

                // An empty result is returned as null, so callers only ever need to check for
                // null.
                return values == null || values.Length == 0
                    ? null
                    : values;
            }
            catch (COMException e)
            when (e.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the first value of the given property.
        /// The value is obtained from the raw data.
        /// </summary>
        /// <typeparam name="T">The property value type.</typeparam>
        /// <param name="instance">
        /// An instance of the object. It cannot be null.
        /// </param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The value of the property.</returns>
        public static T GetPropertyValue<T>(
          this IADsPropertyList instance,
          string propertyName)
        {
            // Null checks happen in GetPropertyValues; a missing or empty property gives
            // default(T), so for value types it cannot be told apart from a real value of zero.
            var values = instance.GetPropertyValues<T>(propertyName);

            if (values == null)
            {
                return default(T);
            }

            return values[0];
        }

        /// <summary>
        /// Determines whether the ADSI cache contains the specified property.
        /// </summary>
        /// <param name="instance">
        /// An instance of the object. It cannot be null.
        /// </param>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>True if the cache contains the property; otherwise, false.</returns>
        public static bool HasProperty(this IADsPropertyList instance, string propertyName)
        {
            ExceptionHelper.ThrowIfNull(instance, nameof(instance));
            ExceptionHelper.ThrowIfNull(propertyName, nameof(propertyName));

            try
            {
                // Only the lookup's success matters; the returned entry is discarded.
                instance.Item(propertyName);
                return true;
            }
            catch (COMException e) when (e.ErrorCode == E_ADS_PROPERTY_NOT_FOUND)
            {
                return false;
            }
        }
    }
}
