/*
 * Flags for creating a property value retriever; None is 0 and ActionOnlyPropertyValue is bit 1.
 */
#nullable enable
using System;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

[Flags]
internal enum CreatePropertyValueRetrieverOptions
{
    None = 0,
    ActionOnlyPropertyValue = 1
}
