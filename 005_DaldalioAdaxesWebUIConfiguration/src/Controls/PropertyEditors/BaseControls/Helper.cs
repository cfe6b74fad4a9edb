using System.Globalization;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls
{
    /// <summary>
    /// What the property editors share.
    /// </summary>
    internal static class Helper
    {
        /// <summary>
        /// The culture of the system's regional settings, in which the date and time editors read
        /// and show their values (the culture the date and time pickers use).
        /// </summary>
        internal static CultureInfo GetSystemCultureInfo()
        {
            return CultureInfo.CurrentCulture;
        }
    }
}
