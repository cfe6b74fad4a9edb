using System.Configuration;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// A XML-serializable configuration section holding settings for passwords.
    /// </summary>
    public class PasswordSettingsSection : ConfigurationSection
    {
        #region Constants and Fields

        internal const string SectionPath = "daldalio.adaxes/" + "passwordSettings";

        internal const string PasswordGenerationElementName = "passwordGeneration";

        internal const string AnixisPpeSettingsElementName = "anixis.ppe";

        #endregion

        #region Properties

        /// <summary>
        /// Current instance of the <see cref="PasswordSettingsSection"/> configuration section.
        /// </summary>
        public static PasswordSettingsSection Instance
        {
            get
            {
                // Not cached here. Returns null when the section is not declared, and the cast
                // throws InvalidCastException when the section is of another type.
                return (PasswordSettingsSection)ConfigurationManager.GetSection(SectionPath);
            }
        }

        /// <summary>
        /// Settings of a password generator.
        /// </summary>
        [ConfigurationProperty(PasswordGenerationElementName, IsRequired = true)]
        public PasswordGenerationSettingsElement PasswordGenerationSettings
        {
            get
            {
                return (PasswordGenerationSettingsElement)this[PasswordGenerationElementName];
            }
        }

        /// <summary>
        /// Anixis PPE settings.
        /// </summary>
        [ConfigurationProperty(AnixisPpeSettingsElementName, IsRequired = true)]
        public AnixisPpeSettingsElement AnixisPpeSettings
        {
            get
            {
                return (AnixisPpeSettingsElement)this[AnixisPpeSettingsElementName];
            }
        }

        #endregion
    }
}
