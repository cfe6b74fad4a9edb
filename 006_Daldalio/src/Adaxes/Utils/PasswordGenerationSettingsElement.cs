using System.Configuration;
using System.Security.Cryptography;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// An XML-serializable configuration element that represents 
    /// settings of a secret code generator.
    /// </summary>
    public class PasswordGenerationSettingsElement : ConfigurationElement
    {
        #region Constants and Fields

        /// <summary>
        /// These strings are the attribute names in the configuration file. Renaming one stops
        /// existing files from setting that value.
        /// </summary>
        private const string minLengthPropertyName = "minLengthDefault";
        private const string maxLengthPropertyName = "maxLengthDefault";

        private const string lowerCharsPropertyName = "lowerChars";
        private const string upperCharsPropertyName = "upperChars";
        private const string numericCharsPropertyName = "numericChars";
        private const string specialCharsPropertyName = "specialChars";

        /// <summary>
        /// The attribute name for OtherChars, in the same element as the other character sets.
        /// </summary>
        private const string otherCharsPropertyName = "otherChars";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the minimum lenth of a password.
        /// </summary>
        [ConfigurationProperty(minLengthPropertyName)]
        public int MinPasswordLength
        {
            get
            {
                return (int) this[minLengthPropertyName];
            }
            set
            {
                this[minLengthPropertyName] = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum lenth of a password.
        /// </summary>
        [ConfigurationProperty(maxLengthPropertyName)]
        public int MaxPasswordLength
        {
            get
            {
                return (int)this[maxLengthPropertyName];
            }
            set
            {
                this[maxLengthPropertyName] = value;
            }
        }

        /// <summary>
        /// Gets or sets the string of characters in the lower case 
        /// to use in generating a secret code.
        /// </summary>
        [ConfigurationProperty(lowerCharsPropertyName)]
        public string LowerChars
        {
            get { return (string)this[lowerCharsPropertyName]; }
            set { this[lowerCharsPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the string of characters in the upper case 
        /// to use in generating a secret code.
        /// </summary>
        [ConfigurationProperty(upperCharsPropertyName)]
        public string UpperChars
        {
            get { return (string)this[upperCharsPropertyName]; }
            set { this[upperCharsPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the string of characters in the numeric
        /// to use in generating a secret code.
        /// </summary>
        [ConfigurationProperty(numericCharsPropertyName)]
        public string NumericChars
        {
            get { return (string)this[numericCharsPropertyName]; }
            set { this[numericCharsPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the string of special characters
        /// to use in generating a secret code.
        /// </summary>
        [ConfigurationProperty(specialCharsPropertyName)]
        public string SpecialChars
        {
            get { return (string)this[specialCharsPropertyName]; }
            set { this[specialCharsPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the string of anlocalized characters 
        /// to use in generating a secret code.
        /// </summary>
        [ConfigurationProperty(otherCharsPropertyName)]
        public string OtherChars
        {
            get { return (string)this[otherCharsPropertyName]; }
            set { this[otherCharsPropertyName] = value; }
        }

        #endregion

    }
}
