/*
 * Immutable reason value with an optional label, compared by both strings and convertible to and
 * from OperationReasonDto and JSON.
 */
namespace Daldalio.Adaxes.Adsi
{
    using System;
    using Daldalio.Adaxes.Models.OperationExecution;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.Json;

    [Serializable]
    public class OperationReasonInfo
    {
        public const int LabelMaxLength = 255;

        public string Value { get; }
        public string Label { get; }

        public OperationReasonInfo(string value, string label = null)
        {
            // Value must not be null; Label may be null.
            ExceptionHelper.ThrowIfNull(value, nameof(value));

            Value = value;
            Label = label;
        }

        public override bool Equals(object obj)
        {
            return obj is OperationReasonInfo info && Equals(info);
        }

        public override int GetHashCode()
        {
            // Equal objects give equal hashes because both methods use the same two strings. A
            // null Label contributes 0.
            return Value.GetHashCode() ^ (Label != null ? Label.GetHashCode() : 0);
        }

        public bool Equals(OperationReasonInfo other)
        {
            return Value == other.Value &&
                Label == other.Label;
        }

        public static OperationReasonInfo FromDto(OperationReasonDto dto)
        {
            ExceptionHelper.ThrowIfNull(dto, nameof(dto));
            // A DTO with a null Value becomes an empty Value, because the constructor rejects
            // null.
            return new OperationReasonInfo(dto.Value ?? string.Empty, dto.Label);
        }

        public OperationReasonDto ToDto()
        {
            return new OperationReasonDto { Value = Value, Label = Label };
        }

        public static OperationReasonInfo FromJson(string json)
        {
            // Empty or whitespace-only JSON is rejected with ArgumentNullException before
            // deserializing.
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new ArgumentNullException(nameof(json));
            }

            OperationReasonDto dto = JsonSerializationHelper.Deserialize<OperationReasonDto>(json);
            return FromDto(dto);
        }

        public string ToJson()
        {
            return JsonSerializationHelper.Serialize(ToDto());
        }
    }
}
