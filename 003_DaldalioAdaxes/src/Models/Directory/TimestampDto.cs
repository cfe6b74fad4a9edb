/*
 * Represents a timestamp that is either a kind with no date, or the Specific kind with a date.
 * Equality compares both the kind and the date. JSON goes through TimestampDtoJsonConverter.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory;

[JsonConverter(typeof(TimestampDtoJsonConverter))]
[Serializable]
public readonly struct TimestampDto
{
    /// <summary>
    /// Rejects Specific because that kind needs a date; use the DateTime constructor instead.
    /// </summary>
    public TimestampDto(TimestampKind kind)
    {
        if (kind == TimestampKind.Specific)
        {
            throw new ArgumentOutOfRangeException(nameof(kind));
        }

        this.kind = kind;
        specificValue = null;
    }


    /// <summary>
    /// Throws before storing anything when the date cannot be expressed as a Windows file time.
    /// </summary>
    public TimestampDto(DateTime specificValue)
    {
        EnsureDateValid(specificValue);

        kind = TimestampKind.Specific;
        this.specificValue = specificValue;
    }


    private readonly TimestampKind kind;

    private readonly DateTime? specificValue;


    public TimestampKind Kind => kind;

    public DateTime? SpecificValue => specificValue;


    public bool Equals(TimestampDto other)
    {
        return kind == other.kind && Nullable.Equals(specificValue, other.specificValue);
    }


    public override bool Equals(object obj)
    {
        if (obj is TimestampDto dto)
        {
            return Equals(dto);
        }
        return false;
    }


    public override int GetHashCode() => ((int)kind * 397) ^ specificValue.GetHashCode();


    public static bool operator ==(TimestampDto left, TimestampDto right) => left.Equals(right);


    public static bool operator !=(TimestampDto left, TimestampDto right) => !left.Equals(right);


    /// <summary>
    /// ToFileTime throws ArgumentOutOfRangeException for dates it cannot convert; its result is
    /// discarded.
    /// </summary>
    private static void EnsureDateValid(DateTime dateTime)
    {
        dateTime.ToFileTime();
    }
}
