/*
 * Pairs the help link settings with the support link settings and requires both at construction,
 * so neither property is ever null.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class HelpSupportLinkSettings
    {
        private LinkElementSettings helpLink;
        private LinkElementSettings supportLink;

        public HelpSupportLinkSettings(LinkElementSettings helpLink, LinkElementSettings supportLink)
        {
            // The links are checked in order, so when both are null the exception names helpLink.
            if (helpLink == null)
                throw new ArgumentNullException("helpLink");
            if (supportLink == null)
                throw new ArgumentNullException("supportLink");

            this.helpLink = helpLink;
            this.supportLink = supportLink;
        }

        public LinkElementSettings HelpLink
        {
            get { return helpLink; }
        }

        public LinkElementSettings SupportLink
        {
            get { return supportLink; }
        }
    }
}
