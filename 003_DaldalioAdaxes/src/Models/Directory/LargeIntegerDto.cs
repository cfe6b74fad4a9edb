/*
 * Holds a 64-bit integer as two signed 32-bit halves, with value equality over both halves.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public readonly struct LargeIntegerDto
{
    [JsonConstructor]
    public LargeIntegerDto(int high, int low)
    {
        High = high;
        Low = low;
    }


    /// <summary>
    /// Splits by truncation: 0x1_0000_0002 gives Low 2 and High 1. The arithmetic shift keeps the
    /// sign, so -1 gives both halves -1.
    /// </summary>
    public LargeIntegerDto(long longValue)
    {
        Low = (int)longValue;
        longValue >>= 32;
        High = (int)longValue;
    }


    public int High { get; }

    public int Low { get; }


    public bool Equals(LargeIntegerDto other)
    {
        return High == other.High && Low == other.Low;
    }


    /// <summary>
    /// Rejoins the halves as unsigned bit patterns so that a negative Low is not sign-extended;
    /// High -1 and Low -1 give -1 again.
    /// </summary>
    public long ToLong() => ((long)(uint)High << 32) + (uint)Low;


    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (obj is LargeIntegerDto dto)
        {
            return Equals(dto);
        }

        return false;
    }


    public override int GetHashCode() => High * 397 ^ Low;


    public static bool operator ==(LargeIntegerDto left, LargeIntegerDto right) => left.Equals(right);


    public static bool operator !=(LargeIntegerDto left, LargeIntegerDto right) => !(left == right);
}
