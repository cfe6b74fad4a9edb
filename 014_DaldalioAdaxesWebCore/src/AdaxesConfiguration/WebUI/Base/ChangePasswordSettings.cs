/*
 * Immutable settings for a password change form: a default template string, a read-only flag for
 * the password box, and visibility flags for three links. The constructor stores each argument
 * unchanged and the get-only properties return it.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class ChangePasswordSettings
    {
        #region Private Fields

        /// <summary>
        /// Stored as passed, and null is neither rejected nor replaced, so readers of
        /// DefaultTemplate must allow for null.
        /// </summary>
        private readonly string defaultTemplate;
        private readonly bool isPasswordReadOnly;
        /// <summary>
        /// The three link flags are independent of isPasswordReadOnly; the class does not hide the
        /// links when the box is read-only.
        /// </summary>
        private readonly bool isGenerateLinkVisible;
        private readonly bool isSpelloutLinkVisible;
        private readonly bool isViewPasswordPolicyLinkVisible;

        #endregion

        #region ctor

        /// <summary>
        /// Public constructor for password settings
        /// </summary>
        /// <param name="defaultTemplate">Default template</param>
        /// <param name="isPasswordReadOnly"> Password Read Only Text Box</param>
        /// <param name="isGenerateLinkVisible">Visibility of a Generate link</param>
        /// <param name="isSpelloutLinkVisible">Visibility of a Spellout link</param>
        /// <param name="isViewPasswordPolicyLinkVisible">Visibility of a View Password Policy link</param>
        public ChangePasswordSettings(
            string defaultTemplate,
            bool isPasswordReadOnly,
            bool isGenerateLinkVisible,
            bool isSpelloutLinkVisible,
            bool isViewPasswordPolicyLinkVisible)
        {
            // The assignments map the parameters one to one, with no validation and no defaults.
            this.defaultTemplate = defaultTemplate;
            this.isPasswordReadOnly = isPasswordReadOnly;
            this.isGenerateLinkVisible = isGenerateLinkVisible;
            this.isSpelloutLinkVisible = isSpelloutLinkVisible;
            this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the string reference captured by the constructor.
        /// </summary>
        public string DefaultTemplate
        {
            get { return this.defaultTemplate; }
        }

        public bool IsPasswordReadOnly
        {
            get { return this.isPasswordReadOnly; }
        }

        public bool IsGenerateLinkVisible
        {
            get { return this.isGenerateLinkVisible; }
        }

        public bool IsSpelloutLinkVisible
        {
            get { return this.isSpelloutLinkVisible; }
        }

        public bool IsViewPasswordPolicyLinkVisible
        {
            get { return this.isViewPasswordPolicyLinkVisible; }
        }

        #endregion
    }
}
