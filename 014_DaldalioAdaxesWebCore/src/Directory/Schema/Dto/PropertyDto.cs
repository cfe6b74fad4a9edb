/*
 * Describes one schema attribute for a client: names, syntax, value type, options, range limits
 * and related-property hints. It is serialized with System.Text.Json so that unset optional
 * members are left out. Create gathers the values from an AttributeType, the
 * DirectorySchemaExtensions methods and an AttributeDisplayName.
 */
using System;

using System.ComponentModel;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    public class PropertyDto
    {
        public string Name { get; set; }

        /// <summary>Default display name.</summary>
        public string DisplayName { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SpecificPropertyDisplayNameDto[]? SpecificDisplayNames { get; set; }

        public SyntaxType Syntax { get; set; }

        public DirectoryValueType Type { get; set; }

        /// <summary>Contains additional options for the property.</summary>
        [DefaultValue(PropertyOptions.None)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public PropertyOptions Options { get; set; }

        /// <summary>
        /// Null when the attribute reports no lower range or its syntax is SecurityDescriptor;
        /// since null is the default, the member is then omitted from JSON.
        /// </summary>
        [DefaultValue(null)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? MinRange { get; set; }

        [DefaultValue(null)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? MaxRange { get; set; }

        /// <summary>Directories into which the attribute can be replicated.</summary>
        public DirectoryTypes DirectoryType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string SecondaryProperty { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string[] SingleValuedFor { get; set; }

        /// <summary>
        /// A directoryType of None is widened to on-premise plus Azure AD, so GetOptions sees a
        /// non-empty mask instead of returning None for every attribute. The widened mask affects
        /// only Options; DirectoryType on the result is always the attribute's own value. Specific
        /// display names are fetched only when setSpecificDisplayNames is true; otherwise that
        /// member stays null and is omitted.
        /// </summary>
        public static PropertyDto Create(AttributeType attribute, DirectoryTypes directoryType, AttributeDisplayName displayName, bool setSpecificDisplayNames)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");

            if (directoryType == DirectoryTypes.None)
            {
                directoryType = DirectoryTypes.OnPremise | DirectoryTypes.AzureAD;
            }

            var dto = new PropertyDto
            {
                Name = attribute.Name,
                DisplayName = displayName.Get(),
                Syntax = attribute.Syntax.Type,
                Type = attribute.Syntax.GetValueType(),
                Options = attribute.GetOptions(directoryType),
                DirectoryType = attribute.DirectoryType,
                SecondaryProperty = attribute.GetSecondaryProperty(),
                SingleValuedFor = attribute.GetSingleValuedFor(),
            };

            // Range limits are not reported for SecurityDescriptor syntaxes.
            if (attribute.Syntax.Type != SyntaxType.SecurityDescriptor)
            {
                dto.MinRange = attribute.RangeLower;
                dto.MaxRange = attribute.RangeUpper;
            }

            if (setSpecificDisplayNames)
            {
                dto.SpecificDisplayNames = displayName.GetAllSpecific();
            }

            return dto;
        }
    }
}
