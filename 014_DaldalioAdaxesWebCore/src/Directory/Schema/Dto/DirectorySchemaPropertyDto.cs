/*
 * Describes one schema attribute for the client. Create builds it from an AttributeType, the
 * directory type it is viewed for, and an optional friendly name. Options, MinRange, MaxRange,
 * SecondaryProperty and SingleValuedFor are left out of JSON output while they hold their type's
 * default. This means none, null or null respectively, so attributes without these values produce
 * a smaller payload.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;
using NetValueType = Daldalio.Adaxes.Models.DirectoryValueType;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    public class DirectorySchemaPropertyDto
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public SyntaxType Syntax { get; set; }

        public NetValueType Type { get; set; }
        
        [DefaultValue(DirectorySchemaPropertyOptions.None)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public DirectorySchemaPropertyOptions Options { get; set; }

        [DefaultValue((string)null)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? MinRange { get; set; }

        [DefaultValue((string)null)]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? MaxRange { get; set; }

        public DirectoryTypes DirectoryType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string SecondaryProperty { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string[] SingleValuedFor { get; set; }

        public static DirectorySchemaPropertyDto Create(AttributeType attribute, DirectoryTypes directoryType, string friendlyName)
        {
            ExceptionHelper.ThrowIfNull(attribute, nameof(attribute));

            // A zero directoryType, meaning no flags, is widened to All before GetOptions uses it.
            // The DirectoryType property still comes from the attribute, not from this argument.
            if (directoryType == 0)
            {
                directoryType = DirectoryTypes.All;
            }

            var dto = new DirectorySchemaPropertyDto
            {
                Name = attribute.Name,
                DisplayName = attribute.DisplayName,
                Syntax = attribute.Syntax.Type,
                Type = attribute.Syntax.GetValueType(),
                Options = attribute.GetOptions(directoryType),
                DirectoryType = attribute.DirectoryType,
                SecondaryProperty = attribute.GetSecondaryProperty(),
                SingleValuedFor = attribute.GetSingleValuedFor()
            };
            // Range bounds are copied for every syntax except Boolean and Enumeration. For those
            // two, MinRange and MaxRange stay null and are omitted from the JSON.
            if (attribute.Syntax.Type != SyntaxType.Boolean
                && attribute.Syntax.Type != SyntaxType.Enumeration)
            {
                dto.MinRange = attribute.RangeLower;
                dto.MaxRange = attribute.RangeUpper;
            }
            // A non-empty friendlyName replaces the schema display name set above. A null or empty
            // value keeps the schema name.
            if (!string.IsNullOrEmpty(friendlyName))
            {
                dto.DisplayName = friendlyName;
            }
            return dto;
        }
    }
}
