using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.EditPropertyValue
{
    /// <summary>
    /// What the dialog that edits a default property value takes and gives back: the property and
    /// value it opens with, and the property and value selected in it.
    /// </summary>
    internal class DialogData
    {
        public string ConfigType { get; set; }

        public string ObjectType { get; set; }

        public string PropertyName { get; set; }

        public string PropertyValue { get; set; }

        public string SelectedPropertyName { get; set; }

        public string SelectedPropertyValue { get; set; }

        /// <summary>The properties the dialog does not offer (those that already have a value).</summary>
        public List<string> ExcludeProperties { get; set; }

        /// <summary>The dialog's caption; null keeps its own.</summary>
        public string DialogCaption { get; set; }

        internal static DialogData GetCopy(DialogData data)
        {
            if (data == null)
            {
                return null;
            }
            var copy = (DialogData)data.MemberwiseClone();
            if (data.ExcludeProperties != null)
            {
                copy.ExcludeProperties = data.ExcludeProperties.ToList();
            }
            return copy;
        }
    }
}
