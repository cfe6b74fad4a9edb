namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System.Configuration;

    /// <summary>
    /// Alphabet configuration element
    /// </summary>
    public class AlphabetElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets language enum in string representation
        /// </summary>
        [ConfigurationProperty("languageName", IsRequired = true)]
        public string LanguageName
        {
            // Both attributes are required, so an entry missing either one fails on load.
            // LanguageName is also the collection key, so it should be unique.
            get { return (string)this["languageName"]; }
            set { this["languageName"] = value; }
        }

        /// <summary>
        /// Gets or sets string of alphabet letters
        /// </summary>
        [ConfigurationProperty("letters", IsRequired = true)]
        public string Letters
        {
            get { return (string)this["letters"]; }
            set { this["letters"] = value; }
        }
    }
}
