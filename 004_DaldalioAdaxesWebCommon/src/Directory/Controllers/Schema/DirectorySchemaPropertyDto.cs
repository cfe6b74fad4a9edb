/*
 * Describes one attribute or virtual property once per schema response, with details shared by
 * every object type that refers to it. Create copies the fields from an AttributeType. Option
 * flags are kept separately for DirLdap (Azure AD) and DirADsi (on-premise), since GetOptions is
 * called once per directory.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers.Schema
{
    public class DirectorySchemaPropertyDto
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public SyntaxType Syntax { get; set; }

        public DirectoryValueType PropertyType { get; set; }

        /// <summary>
        /// DefaultValue declares the default for tools that read DefaultValueAttribute, such as
        /// serializers set to omit default values.
        /// </summary>
        [DefaultValue(DirectorySchemaPropertyOptions.None)]
        public DirectorySchemaPropertyOptions OptionsAzureAD { get; set; }

        [DefaultValue(DirectorySchemaPropertyOptions.None)]
        public DirectorySchemaPropertyOptions OptionsOnPremise { get; set; }

        /// <summary>
        /// Null when the attribute has no lower range, and likewise for MaxRange with the upper
        /// range.
        /// </summary>
        [DefaultValue(null)]
        public int? MinRange { get; set; }

        [DefaultValue(null)]
        public int? MaxRange { get; set; }

        public DirectoryTypes DirectoryType { get; set; }

        /// <summary>
        /// A non-null friendlyName overrides attribute.DisplayName; otherwise the schema display
        /// name is used. Per-type display names in DirectorySchemaPropertyForTypeDto are compared
        /// against the value chosen here.
        /// </summary>
        public static DirectorySchemaPropertyDto Create(AttributeType attribute, string friendlyName)
        {
            ExceptionHelper.ThrowIfNull(attribute, nameof(attribute));
            return new DirectorySchemaPropertyDto
            {
                Name = attribute.Name,
                DisplayName = friendlyName ?? attribute.DisplayName,
                Syntax = attribute.Syntax.Type,
                PropertyType = attribute.Syntax.GetValueType(),
                OptionsAzureAD = attribute.GetOptions(DirectoryTypes.DirLdap),
                OptionsOnPremise = attribute.GetOptions(DirectoryTypes.DirADsi),
                MinRange = attribute.RangeLower,
                MaxRange = attribute.RangeUpper,
                DirectoryType = attribute.DirectoryType
            };
        }
    }
}
