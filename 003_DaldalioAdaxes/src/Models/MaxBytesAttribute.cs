using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Daldalio.Adaxes.Models;

/// <summary>
/// Validates that a byte array holds at most the given number of bytes; null is valid.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public class MaxBytesAttribute : ValidationAttribute
{
    public MaxBytesAttribute(int maxBytes)
    {
        MaxBytes = maxBytes;
    }

    /// <summary>
    /// Gets the largest number of bytes allowed.
    /// </summary>
    public int MaxBytes { get; }

    /// <inheritdoc />
    public override bool IsValid(object value)
    {
        return value is not byte[] bytes || bytes.Length <= MaxBytes;
    }

    /// <inheritdoc />
    public override string FormatErrorMessage(string name)
    {
        return string.Format(CultureInfo.CurrentCulture, "{0} must not be larger than {1} bytes.", name, MaxBytes);
    }
}
