/*
 * Settings for the password self-service component: three flags for which enrollment links appear,
 * a flag for the user prompt configuration, and how often users are asked to enroll. Every flag
 * defaults to true and the frequency to EveryTime, so an empty element shows all links and prompts
 * each time.
 */
using System.Configuration;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class PasswordSelfServiceComponentElement : ComponentElement
    {
        [ConfigurationProperty("showDisenrollLink", DefaultValue = true)]
        public bool ShowDisenrollLink
        {
            // The bool cast is safe only because the declared default supplies a value when the
            // attribute is absent.
            get { return (bool)this["showDisenrollLink"]; }
            set { this["showDisenrollLink"] = value; }
        }

        [ConfigurationProperty("showEnrollLink", DefaultValue = true)]
        public bool ShowEnrollLink
        {
            get { return (bool)this["showEnrollLink"]; }
            set { this["showEnrollLink"] = value; }
        }

        [ConfigurationProperty("showReenrollLink", DefaultValue = true)]
        public bool ShowReenrollLink
        {
            get { return (bool)this["showReenrollLink"]; }
            set { this["showReenrollLink"] = value; }
        }

        [ConfigurationProperty("userPssPromptConfigEnabled", DefaultValue = true)]
        public bool UserPssPromptConfigEnabled
        {
            get { return (bool)this["userPssPromptConfigEnabled"]; }
            set { this["userPssPromptConfigEnabled"] = value; }
        }

        [ConfigurationProperty("promptUserToEnroll", DefaultValue = UserPssPromptFrequency.EveryTime)]
        public UserPssPromptFrequency PromptUserToEnroll
        {
            // The stored value is cast to the enum; the attribute's default makes it present even
            // when the XML omits it.
            get { return (UserPssPromptFrequency)this["promptUserToEnroll"]; }
            set { this["promptUserToEnroll"] = value; }
        }
    }
}
