using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.Utils;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Represents the parameters for password generation
    /// </summary>
    [XmlRoot("passwordGenerationSettings")]
    public class PasswordGenerationSettings : IEquatable<PasswordGenerationSettings>
    {
        /// <summary>
        /// Minimum length of the generated password
        /// </summary>
        [XmlAttribute("minLength")]
        public int MinLength { get; set; }

        /// <summary>
        /// Maximum length of the generated password
        /// </summary>
        [XmlAttribute("maxLength")]
        public int MaxLength { get; set; }

        /// <summary>
        /// A string of characters that are allowed in lowercase
        /// </summary>
        [XmlAttribute("lowerChars")]
        public string LowerChars { get; set; }

        /// <summary>
        /// A string of characters that are allowed in uppercase
        /// </summary>
        [XmlAttribute("upperChars")]
        public string UpperChars { get; set; }

        /// <summary>
        /// A string of characters that are allowed as digits
        /// </summary>
        [XmlAttribute("numericChars")]
        public string NumericChars { get; set; }

        /// <summary>
        /// A string of characters that are allowed as special characters
        /// such as -+=* and so on.
        /// </summary>
        [XmlAttribute("specialChars")]
        public string SpecialChars { get; set; }

        /// <summary>
        /// A string of characters that are allowed as other characters
        /// </summary>
        [XmlAttribute("otherChars")]
        public string OtherChars { get; set; }

        /// <summary>
        /// Compares this instance with the other instance.
        /// </summary>
        /// <param name="other">The instance to compare to.</param>
        /// <returns><c>true</c> if both instances are equal.</returns>
        public bool Equals(PasswordGenerationSettings other)
        {
            // null and empty strings compare as equal, and characters are compared ordinally, so a
            // null character set matches an empty one.
            bool CompareStrings(string s1, string s2)
            {
                return StringComparer.Ordinal.Equals(s1 ?? string.Empty, s2 ?? string.Empty);
            }

            if(other == null)
                return false;

            return
                (this.MinLength == other.MinLength) &&
                (this.MaxLength == other.MaxLength) &&
                CompareStrings(this.LowerChars, other.LowerChars) &&
                CompareStrings(this.UpperChars, other.UpperChars) &&
                CompareStrings(this.NumericChars, other.NumericChars) &&
                CompareStrings(this.SpecialChars, other.SpecialChars) &&
                CompareStrings(this.OtherChars, other.OtherChars);
        }

        /// <summary>
        /// Compares this instance with another one.
        /// </summary>
        /// <param name="obj">The other instance of type <see cref="PasswordGenerationSettings"/>.</param>
        /// <returns><c>true</c> if the instances are equal.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is PasswordGenerationSettings s))
                return false;

            return Equals(s);
        }

        /// <summary>
        /// Gets the hash code of this instance
        /// </summary>
        public override int GetHashCode()
        {
            // null hashes the same as an empty string, as the null-equals-empty rule in Equals
            // requires.
            int GetStringHashCode(string s)
            {
                return (s ?? string.Empty).GetHashCode() * 397;
            }

            // In C#, * binds tighter than ^, so each term is multiplied by 397 first and the
            // products are then XOR-ed together.
            return this.MinLength.GetHashCode() * 397 ^
                this.MaxLength.GetHashCode() * 397 ^
                GetStringHashCode(this.LowerChars) ^
                GetStringHashCode(this.UpperChars) ^
                GetStringHashCode(this.NumericChars) ^
                GetStringHashCode(this.SpecialChars) ^
                GetStringHashCode(this.OtherChars);
        }

        /// <summary>
        /// Serializes this instance to an XML string
        /// </summary>
        /// <returns>The serialized XML string.</returns>
        public string ToXml()
        {
            return XmlSerializationHelper.SerializeObjectByXmlSerializer(this, true, true);
        }

        /// <summary>
        /// Deserializes the an instance from an XML string
        /// </summary>
        /// <param name="xml">The source XML string.</param>
        /// <returns>The deserialized instance.</returns>
        public static PasswordGenerationSettings FromXml(string xml)
        {
            return XmlSerializationHelper.DeserializeObjectByXmlSerializer<PasswordGenerationSettings>(xml);
        }

        /// <summary>
        /// Converts this instance to a DTO model
        /// </summary>
        public PasswordGenerationSettingsDto ToDto()
        {
            return new PasswordGenerationSettingsDto
            {
                MinLength = this.MinLength,
                MaxLength = this.MaxLength,
                LowerChars = this.LowerChars,
                UpperChars = this.UpperChars,
                NumericChars = this.NumericChars,
                SpecialChars = this.SpecialChars,
                OtherChars = this.OtherChars
            };
        }

        /// <summary>
        /// Converts a DTO model to an instance of this class
        /// </summary>
        /// <returns>An instance of <see cref="PasswordGenerationSettings"/>.</returns>
        public static PasswordGenerationSettings FromDto(PasswordGenerationSettingsDto dto)
        {
            // The dto argument is not checked for null.
            return new PasswordGenerationSettings
            {
                MinLength = dto.MinLength,
                MaxLength = dto.MaxLength,
                LowerChars = dto.LowerChars,
                UpperChars = dto.UpperChars,
                NumericChars = dto.NumericChars,
                SpecialChars = dto.SpecialChars,
                OtherChars = dto.OtherChars
            };
        }

        /// <summary>
        /// Clones this instance of <see cref="PasswordGenerationSettings"/>.
        /// </summary>
        /// <returns>The cloned instance.</returns>
        public PasswordGenerationSettings Clone()
        {
            // A shallow copy is enough because every field is an int or an immutable string.
            return (PasswordGenerationSettings)MemberwiseClone();
        }
    }
}
