/*
 * Not a flags enum: a value holds exactly one of four modes. Normal (0) is also the type's default
 * value.
 */
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Interop.Adsi.Cache;
namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
    public enum PropertyPatternGenerateDefaultValueMode
    {
        Normal = 0,
        EnforceOnLoadGeneration = 1,
        SkipOnLoadGeneration = 2,
        DisableGeneration = 3
    }
}
