using System.Globalization;
using System.Text.RegularExpressions;
using Daldalio.Spml2Library.Configuration;
using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Profiles.Dsml
{
    /// <summary>
    /// Validates attribute names against the attribute description pattern.
    /// </summary>
    internal static class AttributeDescriptionValueValidator
    {
        /// <summary>
        /// The attribute description pattern.
        /// </summary>
        private static readonly Regex regex = new Regex("^((([0-2](\\.[0-9]+)+)|([a-zA-Z]+([a-zA-Z0-9]|[-])*))(;([a-zA-Z0-9]|[-])+)*)$", RegexOptions.Compiled);

        /// <summary>
        /// Ensures the name is valid when attribute name validation is enabled.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <exception cref="DsmlProfileException">If the name does not match the pattern.</exception>
        public static void EnsureIsValid(string name)
        {
            // The setting is read on every call, so a change to the loaded settings applies to
            // names set afterwards.
            if (!SpmlSettingsSection.ReadOnlyInstance.DsmlProfile.ValidateAttributeNames)
            {
                return;
            }
            if (!regex.IsMatch(name))
            {
                throw new DsmlProfileException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorNameNotValidRegExpTemplate, name, regex));
            }
        }
    }
}
