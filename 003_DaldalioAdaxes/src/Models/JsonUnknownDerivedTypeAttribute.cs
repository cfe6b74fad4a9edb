/*
 * Attribute, allowed on classes and interfaces, that stores a single Type as UnknownType.
 */
using System;

namespace Daldalio.Adaxes.Models;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
internal class JsonUnknownDerivedTypeAttribute : Attribute
{
    public JsonUnknownDerivedTypeAttribute(Type unknownType)
    {
        UnknownType = unknownType;
    }

    public Type UnknownType { get; }
}
