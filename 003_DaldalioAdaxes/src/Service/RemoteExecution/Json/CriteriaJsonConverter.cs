/*
 * Converts Criteria to and from JSON by way of CriteriaDto. Reading deserializes a DTO with the
 * same options and loads it into a new Criteria; writing turns the value into its DTO and
 * serializes that. The JSON shape is therefore set entirely by the DTO.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Service.RemoteExecution.Json
{
    /// <summary>
    /// Implements a converter that converts a criteria to a string and vice-versa.
    /// </summary>
    public class CriteriaJsonConverter : JsonConverter<Criteria>
    {
        /// <inheritdoc/>
        public override Criteria Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // The DTO read consumes the whole criteria value, starting at the token the reader is
            // positioned on.
            CriteriaDto dto = JsonSerializer.Deserialize<CriteriaDto>(ref reader, options);

            Criteria criteria = new Criteria();
            // The result is a fresh Criteria filled from the DTO's data, not the DTO itself.
            criteria.FromDto(dto);

            return criteria;
        }

        /// <inheritdoc/>
        public override void Write(
            Utf8JsonWriter writer,
            Criteria value,
            JsonSerializerOptions options)
        {
            CriteriaDto dto = value.ToDto();
            JsonSerializer.Serialize(writer, dto, options);
        }
    }
}
