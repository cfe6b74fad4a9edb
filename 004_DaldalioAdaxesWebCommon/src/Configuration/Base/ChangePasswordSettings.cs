/*
 * Carries one template string and four boolean flags, set once by the constructor into readonly
 * fields and read back through get-only properties. [Serializable] marks the type for runtime
 * serialization of these fields.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
    public class ChangePasswordSettings
    {
        /// <summary>
        /// Not checked in the constructor, so it may be null or empty and is returned exactly as
        /// passed.
        /// </summary>
        private readonly string defaultTemplate;

        private readonly bool isPasswordReadOnly;
        private readonly bool isGenerateLinkVisible;
        private readonly bool isSpelloutLinkVisible;
        private readonly bool isViewPasswordPolicyLinkVisible;

        /// <summary>
        /// Performs no validation. Callers must pass arguments in this exact order, because the
        /// four boolean parameters share a type and a swap compiles without error.
        /// </summary>
        public ChangePasswordSettings(string defaultTemplate, bool isPasswordReadOnly, bool isGenerateLinkVisible, bool isSpelloutLinkVisible, bool isViewPasswordPolicyLinkVisible)
        {
            this.defaultTemplate = defaultTemplate;
            this.isPasswordReadOnly = isPasswordReadOnly;
            this.isGenerateLinkVisible = isGenerateLinkVisible;
            this.isSpelloutLinkVisible = isSpelloutLinkVisible;
            this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
        }

        public string DefaultTemplate
        {
            get
            {
                return defaultTemplate;
            }
        }

        public bool IsPasswordReadOnly
        {
            get
            {
                return isPasswordReadOnly;
            }
        }

        public bool IsGenerateLinkVisible
        {
            get
            {
                return isGenerateLinkVisible;
            }
        }

        public bool IsSpelloutLinkVisible
        {
            get
            {
                return isSpelloutLinkVisible;
            }
        }

        public bool IsViewPasswordPolicyLinkVisible
        {
            get
            {
                return isViewPasswordPolicyLinkVisible;
            }
        }
    }
}
