/*
 * A typed collection that holds DirectoryPropertiesSectionItem entries, with no members of its
 * own.
 */
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.FormsAndViews
{
    public class DirectoryPropertiesSectionItemCollection : SettingsGenericCollection<DirectoryPropertiesSectionItem, DirectoryPropertiesSectionItem>
    {
    }
}
