#region

using System;

#endregion

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates info for webworkspace  element that represents link.
    /// </summary>
    [Serializable]
    public class LinkElementSettings
    {
        private readonly bool displayEnabled;
        private readonly string url;
        private readonly string text;
        private readonly string hintText;
        private readonly bool targetBlankEnabled;

        /// <summary>
        /// No argument is validated here. Url, Text and HintText may be null or empty, and
        /// DisplayEnabled alone decides whether the link is shown.
        /// </summary>
        public LinkElementSettings(bool displayEnabled, string url, string text, string hintText, bool targetBlankEnabled)
        {
            this.displayEnabled = displayEnabled;
            this.url = url;
            this.text = text;
            this.hintText = hintText;
            this.targetBlankEnabled = targetBlankEnabled;
        }
        /// <summary>
        /// Gets a value indicating whether element should be displayed on the webworkspace .
        /// </summary>
        public bool DisplayEnabled => displayEnabled;

        /// <summary>
        /// Gets an url that should be used in agent.
        /// </summary>
        public string Url => url;

        /// <summary>
        /// Gets an text (content) that should be used in agent.
        /// </summary>
        public string Text => text;

        /// <summary>
        /// Gets an descriptive test as shown in tool tip that should be used in agent.
        /// </summary>
        public string HintText => hintText;

        /// <summary>
        /// Gets a value indicating whether link should be opened in new browser tab.
        /// </summary>
        public bool TargetBlankEnabled => targetBlankEnabled;
    }
}
