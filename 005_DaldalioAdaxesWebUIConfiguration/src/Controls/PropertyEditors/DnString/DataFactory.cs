using System;
using System.Linq;

using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.DnString
{
    /// <summary>
    /// The DN picker of a DN-valued property in its line editor: the object types the section
    /// field DN data factory offers for the property (all common types for one it does not list),
    /// searched through the configuration's service.
    /// </summary>
    internal static class DataFactory
    {
        private static readonly string[] commonObjectTypes = { "user", "group", "organizationalUnit", "computer", "contact" };

        internal static DialogData CreateFor(string configurationType, string propertyName)
        {
            var objectTypes = string.IsNullOrEmpty(propertyName)
                ? new string[0]
                : SectionFieldParams.DnString.DataFactory.GetObjectTypes(propertyName);
            if (objectTypes.Length == 0)
            {
                objectTypes = commonObjectTypes.ToArray();
            }
            var data = Config.TargetObjectDn(configurationType, objectTypes[0]);
            data.DefaultObjectTypes = data.DefaultObjectTypes.Union(objectTypes, StringComparer.OrdinalIgnoreCase).ToArray();
            data.SelectedObjectTypes = objectTypes;
            return data;
        }
    }
}
