/*
 * Creates a merger from a first pattern item and its display name, plus the creatingNewObject flag
 * and an object type string.
 */
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
    public interface IPropertyPatternItemMergerFactory
    {
        IPropertyPatternItemMerger Create(IAdmPropertyPatternItemInfo item, string propertyPatternDisplayName,
            bool creatingNewObject, string objectType);
    }
}
