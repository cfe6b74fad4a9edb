#region

using System;

#endregion

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Contains settings for the custom webworkspace  footer.
    /// </summary>
    [Serializable]
    public class PageFooterSettings
    {
        private readonly bool customFooterEnabled;
        private readonly string customFooterHtml;

        /// <summary>
        /// The HTML is stored unchanged and may be null even when the footer is enabled.
        /// </summary>
        public PageFooterSettings(bool customFooterEnabled, string customFooterHtml)
        {
            this.customFooterEnabled = customFooterEnabled;
            this.customFooterHtml = customFooterHtml;
        }

        /// <summary>
        /// Gets a value indicating whether custom footer is enabled.
        /// </summary>
        public bool CustomFooterEnabled => customFooterEnabled;

        /// <summary>
        /// Gets an HTML code for the custom footer.
        /// </summary>
        public string CustomFooterHtml => customFooterHtml;
    }
}
