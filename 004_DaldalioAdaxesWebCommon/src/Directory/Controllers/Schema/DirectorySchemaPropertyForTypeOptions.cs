/*
 * Bit flags describing a schema property for a type. They combine: for example, 0x5 is
 * RequiredOnPremises together with IsRdn.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Controllers.Schema
{
    [Flags]
    public enum DirectorySchemaPropertyForTypeOptions
    {
        None =              0x00000000,
        RequiredOnPremises =  0x00000001,
        RequiredAzureAD =  0x00000002,
        IsRdn =             0x00000004
    }
}
