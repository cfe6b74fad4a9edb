/*
 * Reports whether the executing assembly has a satellite resource assembly for the given culture.
 */
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public static class ReflectionServices
    {
        public static bool IsCultureResourceDefineInAssembly(string languageName)
        {
            try
            {
                // Only a missing file gives false. An invalid culture name makes the CultureInfo
                // constructor throw, and that exception is not caught.
                Assembly.GetExecutingAssembly().GetSatelliteAssembly(new CultureInfo(languageName));
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
    }
}
