using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Contains settings about the password self-service component that should be used in pages such as home
    /// page, password self-service (reset, change) and password self-service registration.
    /// </summary>
    public class PasswordSelfServiceComponentSettings
    {
        private readonly bool isGenerateLinkVisible;
        private readonly bool isSpelloutLinkVisible;
        private readonly bool isViewPasswordPolicyLinkVisible;
        private readonly CustomMessage customMessage;

        /// <summary>
        /// No argument is validated. customMessage may be null, and consumers must handle that.
        /// </summary>
        public PasswordSelfServiceComponentSettings(bool isGenerateLinkVisible,
            bool isSpelloutLinkVisible,
            bool isViewPasswordPolicyLinkVisible,
            CustomMessage customMessage)
        {
            this.isGenerateLinkVisible = isGenerateLinkVisible;
            this.isSpelloutLinkVisible = isSpelloutLinkVisible;
            this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
            this.customMessage = customMessage;
        }


        /// <summary>
        /// Gets an value indicating whether "Generate..." link is visible or not.
        /// </summary>
        public bool IsGenerateLinkVisible => isGenerateLinkVisible;


        /// <summary>
        /// Gets an value indicating whether "Type out..." link is visible or not.
        /// </summary>
        public bool IsSpelloutLinkVisible => isSpelloutLinkVisible;


        /// <summary>
        /// Gets an value indicating whether "View password policy" link is visible or not.
        /// </summary>
        public bool IsViewPasswordPolicyLinkVisible => isViewPasswordPolicyLinkVisible;


        /// <summary>
        /// Gets an instance that contains settings for the role "custom message".
        /// </summary>
        public CustomMessage CustomMessage => customMessage;
    }
}
