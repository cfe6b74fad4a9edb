#region

using System;

#endregion

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates settings for webworkspace  help and support link.
    /// </summary>
    [Serializable]
    public class HelpSupportLinkSettings
    {
        private LinkElementSettings helpLink;
        private LinkElementSettings supportLink;
        /// <summary>
        /// Both links are required. A link that should not be shown is passed with DisplayEnabled
        /// false rather than as null.
        /// </summary>
        public HelpSupportLinkSettings(LinkElementSettings helpLink, LinkElementSettings supportLink)
        {
            // The early throws guarantee that HelpLink and SupportLink are never null for
            // consumers.
            if (helpLink == null)
            {
                throw new ArgumentNullException(nameof(helpLink));
            }

            if (supportLink == null)
            {
                throw new ArgumentNullException(nameof(supportLink));
            }

            this.helpLink = helpLink;
            this.supportLink = supportLink;
        }
        /// <summary>
        /// Gets an instance that contains setting for help link.
        /// </summary>
        public LinkElementSettings HelpLink => helpLink;

        /// <summary>
        /// Gets an instance that contains setting for support link.
        /// </summary>
        public LinkElementSettings SupportLink => supportLink;
    }
}
