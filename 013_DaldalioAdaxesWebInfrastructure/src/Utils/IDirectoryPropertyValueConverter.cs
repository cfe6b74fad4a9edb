namespace Daldalio.Adaxes.Web.Infrastructure.Utils;

using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.Directory;

/// <summary>
/// Converts directory property values between ADM and DTO representations.
/// </summary>
public interface IDirectoryPropertyValueConverter
{
    /// <summary>
    /// Converts a property value from ADM representation to DTO representation.
    /// </summary>
    /// <param name="requestedType">Requested dto value type.</param>
    /// <param name="adsValue">Property value in ADM representation.</param>
    /// <returns>The converted value.</returns>
    object? ToDto(
        DirectoryValueType requestedType,
        object? adsValue);

    /// <summary>
    /// Converts a property value from ADM representation to DTO representation.
    /// </summary>
    /// <param name="propertyName">Property name.</param>
    /// <param name="adsValue">Property value in ADM representation.</param>
    /// <returns>The converted value.</returns>
    object? ToDto(
        string propertyName,
        object? adsValue);

    /// <summary>
    /// Converts a property values from the representation used by classes implementing IAdsiDirectoryObject interface to IDirectoryObjectDto representation.
    /// </summary>
    /// <param name="propertyName">Property name.</param>
    /// <param name="adsValues">Property values in ADM representation.</param>
    /// <returns>The converted values.</returns>
    object?[] ToDto(
        string propertyName,
        object?[] adsValues);

    /// <summary>
    /// Converts a value from dto representation to values ADM API accepts.
    /// </summary>
    /// <param name="value">Object to convert.</param>
    /// <param name="valueType">Dto object value type.</param>
    /// <param name="currentValueProvider">Result will be compared to the current value (if possible) which is supposed to be provided by this provider.</param>
    object? FromDto(
        object? value,
        DirectoryValueType valueType,
        Func<object?> currentValueProvider);
}
