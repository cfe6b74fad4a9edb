using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// This is denoting an element that can be added to the WebUI as part of the branding
    /// This includes the Help and Support link
    /// These all have a url to the HREF and can (or not be set to open in a blank target)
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
        /// Values are stored as given: url, text and hintText may be null or empty and are not
        /// validated.
        /// </summary>
        public LinkElementSettings(bool displayEnabled, string url, string text, string hintText, bool targetBlankEnabled)
        {
            this.displayEnabled = displayEnabled;
            this.url = url;
            this.text = text;
            this.hintText = hintText;
            this.targetBlankEnabled = targetBlankEnabled;
        }

        public bool DisplayEnabled
        {
            get { return displayEnabled; }
        }

        public string Url
        {
            get { return url; }
        }

        public string Text
        {
            get { return text; }
        }

        public string HintText
        {
            get { return hintText; }
        }

        /// <summary>
        /// When true, the link is meant to open in a new browser window or tab.
        /// </summary>
        public bool TargetBlankEnabled
        {
            get { return targetBlankEnabled; }
        }
    }
}
