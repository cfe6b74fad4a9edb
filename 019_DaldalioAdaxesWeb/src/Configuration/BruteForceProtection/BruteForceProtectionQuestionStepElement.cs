using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Configuration.BruteForceProtection
{
    /// <summary>
    /// Represents a configuration element that provide ability
    /// to configure Brute-Force Protection, which shows up security question info.
    /// </summary>    
    public class BruteForceProtectionQuestionStepElement : BruteForceProtectionStepElement
    {
        /// <summary>
        /// Gets a special text which identifies a user Account ID.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes",
            Justification = "It's just a plain string.")]
        public static string DefaultAnswerText
        {
            get { return "%employeeID%"; }
        }

        /// <summary>
        /// Gets or sets the security question.
        /// </summary>
        [ConfigurationProperty("question")]
        public ResourceStringElement Question
        {
            get { return (ResourceStringElement)this["question"]; }
            set { this["question"] = value; }
        }

        /// <summary>
        /// Gets or sets the specified security question answer.
        /// </summary>
        [ConfigurationProperty("answer")]
        public string Answer
        {
            get
            {
                string result = (string) this["answer"];

                // An answer that is absent or empty falls back to the default answer text, so this
                // getter never returns null or empty.
                if (string.IsNullOrEmpty(result))
                {
                    result = DefaultAnswerText;
                }
                
                return result; 
            }
            set { this["answer"] = value; }
        }

    }
}
