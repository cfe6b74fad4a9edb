using System;

namespace Daldalio.Adaxes
{
    /// <summary>
    /// Argument checks written as extension methods on the checked value.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> naming <paramref name="paramName"/> when
        /// <paramref name="value"/> is null.
        /// </summary>
        public static void ThrowIfNull<T>(this T value, string paramName = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
