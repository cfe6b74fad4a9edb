/*
 * Converts raw directory values to DTO values and back using schema syntaxes. Each ToDto finds a
 * Syntax from the schema, either from a requested value type or from an attribute name. It
 * normalizes the raw value with that syntax's FromAny in the current localization context, then
 * hands the value and syntax type to the model-level converter. FromDto skips the schema
 * altogether and passes an Unknown syntax type.
 */
using System;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using SyntaxType = Daldalio.Adaxes.Directory.Schema.SyntaxType;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils;

[ServiceRegistration(typeof(IDirectoryPropertyValueConverter))]
public class DirectoryPropertyValueConverter : IDirectoryPropertyValueConverter
{
    private readonly IDirectorySchemaOps schemaOps;

    public DirectoryPropertyValueConverter(IDirectorySchemaOps schemaOps)
    {
        ExceptionHelper.ThrowIfNull(schemaOps, nameof(schemaOps));

        this.schemaOps = schemaOps;
    }

    public object? ToDto(Models.DirectoryValueType requestedType, object adsValue)
    {
        ExceptionHelper.ThrowIfNull(adsValue, nameof(adsValue));

        // The requested value type is first mapped to a syntax type; the schema then supplies the
        // Syntax object for it.
        SyntaxType syntaxType = Models.Directory.DirectoryPropertyValueConverter.GetSyntaxForValueType(requestedType);
        Syntax syntax = schemaOps.GetSyntax(syntaxType);
        adsValue = syntax.FromAny(adsValue, LocalizationContext.Current);
        return Models.Directory.DirectoryPropertyValueConverter.ToDtoValue(adsValue, syntax.Type);
    }

    /// <summary>
    /// Unlike the value-type overload, a null adsValue is allowed here and is passed on to FromAny.
    /// </summary>
    public object? ToDto(string propertyName, object? adsValue)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

        Syntax syntax = schemaOps.GetAttributeSyntax(propertyName);
        adsValue = syntax.FromAny(adsValue, LocalizationContext.Current);
        return Models.Directory.DirectoryPropertyValueConverter.ToDtoValue(adsValue, syntax.Type);
    }

    public object?[] ToDto(string propertyName, object?[] adsValues)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));
        ExceptionHelper.ThrowIfNull(adsValues, nameof(adsValues));

        Syntax syntax = schemaOps.GetAttributeSyntax(propertyName);
        // Each element is normalized on its own with the same syntax. ConvertAll builds a new
        // array, so the caller's array is left as it was.
        adsValues = Array.ConvertAll(adsValues, adsValue => syntax.FromAny(adsValue, LocalizationContext.Current));
        return Models.Directory.DirectoryPropertyValueConverter.ToDtoValues(adsValues, syntax.Type);
    }

    public object? FromDto(object? value, Models.DirectoryValueType valueType,
        Func<object?> currentValueProvider)
    {
        // The value is wrapped with its type, and currentValueProvider is handed on for the model
        // converter to call.
        DirectoryValueDto propertyValue = new DirectoryValueDto {Value = value, Type = valueType};
        return Models.Directory.DirectoryPropertyValueConverter.FromDto(propertyValue, SyntaxType.Unknown,
            currentValueProvider);
    }
}
