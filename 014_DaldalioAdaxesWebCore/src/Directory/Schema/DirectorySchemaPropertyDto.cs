using Newtonsoft.Json;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema
{
    /// <summary>
    /// Represents a directory object attribute (<see cref="AttributeType"/>) for a web session.
    /// </summary>
    public class DirectorySchemaPropertyDto
    {
        /// <summary>
        /// Gets or sets the attribute name.
        /// </summary>
        /// <value>
        /// The attribute name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the attribute display name.
        /// </summary>
        /// <value>
        /// The attribute display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the syntax of the attribute.
        /// </summary>
        /// <value>
        /// The syntax of the attribute.
        /// </value>
        public SyntaxType Syntax { get; set; }

        /// <summary>
        /// Gets or sets the type (<see cref="DirectoryValueType" />) of the attribute.
        /// </summary>
        /// <value>
        /// The type of the attribute.
        /// </value>
        public DirectoryValueType Type { get; set; }

        /// <summary>
        /// Gets or sets the options of the directory property (e.g. indexed, can be group member and etc.).
        /// </summary>
        [DefaultValue(DirectorySchemaPropertyOptions.None)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DirectorySchemaPropertyOptions Options { get; set; }

        /// <summary>
        /// Gets or sets the minimal range value of the attribute.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? MinRange { get; set; }

        /// <summary>
        /// Gets or sets the maximum range value of the attribute.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? MaxRange { get; set; }


        /// <summary>
        /// Gets or sets the type of the directory.
        /// </summary>
        public DirectoryTypes DirectoryType { get; set; }

        /// <summary>
        /// Creates the specified attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="directoryType">The directory type.</param>
        /// <param name="friendlyName">The display friendly name.</param>
        public static DirectorySchemaPropertyDto Create(AttributeType attribute, DirectoryTypes directoryType,
            string friendlyName)
        {
            ExceptionHelper.ThrowIfNull(attribute, "attribute");

            // Undefined is widened to All before options are resolved, so GetOptions always
            // receives a concrete scope.
            if (directoryType == DirectoryTypes.None)
            {
                directoryType = DirectoryTypes.All;
            }

            var dto = new DirectorySchemaPropertyDto()
            {
                Name = attribute.Name,
                DisplayName = attribute.DisplayName,
                Syntax = attribute.Syntax.Type,
                Type = attribute.Syntax.GetValueType(),
                Options = attribute.GetOptions(directoryType),
                MinRange = attribute.RangeLower,
                MaxRange = attribute.RangeUpper,
                DirectoryType = attribute.DirectoryType,
            };

            // A non-empty friendly name replaces the schema display name. An empty name keeps the
            // schema one.
            if (!string.IsNullOrEmpty(friendlyName))
            {
                dto.DisplayName = friendlyName;
            }

            return dto;
        }
    }
}
