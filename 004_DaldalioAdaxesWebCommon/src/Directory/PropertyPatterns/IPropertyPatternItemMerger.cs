/*
 * Merge returns nothing and GetResult takes no input, so the merged item must be state built up
 * across Merge calls.
 */
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
    public interface IPropertyPatternItemMerger
    {
        void Merge(IAdmPropertyPatternItemInfo propertyPatterInfo, string propertyPatternDisplayName);

        PropertyPatternItem GetResult();
    }
}
