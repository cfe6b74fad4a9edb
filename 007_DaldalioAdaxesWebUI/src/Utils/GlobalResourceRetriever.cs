using System;
using System.Globalization; // NOTE: no, resharper, it is not usless.
using System.Web;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Utils
{
    /// <summary>
    /// Provides methods that allow global resources retrieving.
    /// </summary>
    internal static class GlobalResourceRetriever
    {
        /// <summary>
        /// Retrieves resource value by a resource ID.
        /// </summary>
        /// <param name="resourceId">The resource ID. Must be in format 'FileNameWithoutExtension,ResourceKey'.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">resourceId is null.</exception>
        /// <exception cref="ArgumentNullException">resourceId is empty string.</exception>
        /// <exception cref="FormatException">resourceId has invalid format.</exception>
        public static string GetResource(string resourceId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(resourceId, "resourceId");
            
            // The ID must have exactly one comma: "File,Key" works, while "File" or "A,B,C" throws
            // FormatException.
            string[] resParts = resourceId.Split(',');
            if (resParts.Length != 2)
            {
                throw new FormatException(global::Resources.Strings.InvalidResourceId);
            }

            // The lookup uses the UI culture rather than the formatting culture, and the result is
            // cast to string.
            return (string)HttpContext.GetGlobalResourceObject(resParts[0], resParts[1], CultureInfo.CurrentUICulture);
        }
    }
}
