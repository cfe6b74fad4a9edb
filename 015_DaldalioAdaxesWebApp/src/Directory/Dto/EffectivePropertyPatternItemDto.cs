using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.App.Directory.Dto
{
    /// <summary>
    /// The type discriminator lets System.Text.Json write and read the mailbox database subtype
    /// through a base-typed reference; every new subtype needs its own entry here.
    /// </summary>
    [JsonDerivedType(typeof(EffectivePropertyPatternItemDto), "EffectivePropertyPatternItemDto")]
    [JsonDerivedType(typeof(MailboxDBEffectivePropertyPatternItemDto), "MailboxDBEffectivePropertyPatternItemDto")]
    public class EffectivePropertyPatternItemDto
    {
        /// <summary>
        /// The property name of the directory object's attribute.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// The default value for the property used in creation an object.
        /// </summary>
        public DirectoryValueDto DefaultValue { get; set; }

        /// <summary>
        /// The actions that are allowed for the property according to its pattern.
        /// Returned by the effective property pattern query.
        /// </summary>
        public PropertyPatternInfoMode PropertyInfoMode { get; set; }

        /// <summary>
        /// The custom property help text if defined in the pattern.
        /// Returned by the effective property pattern query.
        /// </summary>
        public string CustomHelpText { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="EffectivePropertyPatternItemDto"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property for the effective property pattern item.</param>
        public EffectivePropertyPatternItemDto(string propertyName)
        {
            // Null or empty is rejected, so PropertyName is always non-empty and, having no
            // setter, fixed after construction.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// Adds the database restriction that a mailbox database property pattern carries.
    /// </summary>
    public class MailboxDBEffectivePropertyPatternItemDto : EffectivePropertyPatternItemDto
    {
        /// <summary>
        /// May be null when no restriction is set; nothing here defaults it.
        /// </summary>
        public Guid[] AllowedDatabases { get; set; }

        public MailboxDatabaseSelectionType DatabaseSelectionType { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="MailboxDBEffectivePropertyPatternItemDto"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property for the effective property pattern item.</param>
        public MailboxDBEffectivePropertyPatternItemDto(string propertyName) : base(propertyName)
        {
        }
    }
}
