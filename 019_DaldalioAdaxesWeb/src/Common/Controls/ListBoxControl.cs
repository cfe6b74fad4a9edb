/*
 * Plain data holders for a list box. ListBoxColumn holds a name, a title, a width weight and a
 * width. ListBoxItem holds a value, an icon, a description, selected/enabled/visible flags and a
 * property dictionary. An item's display name is not a field; it lives in that dictionary under
 * "name", so Name and Properties always agree.
 */
#region

using System.Collections.Generic;

using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public class ListBoxColumn
    {
        private string name;

        private string title;

        /// <summary>
        /// Starts at 0 because the constructor never sets it; it changes only through ColumnWidth.
        /// </summary>
        private int columnWidth;

        private int columnWidthWeight = 1;

        public ListBoxColumn(string name, string title, int weight)
        {
            this.name = name;
            this.title = title;
            this.columnWidthWeight = weight;
        }

        public string Name
        {
            get { return name; }

            set { name = value; }
        }

        public string Title
        {
            get { return title; }

            set { title = value; }
        }

        public int ColumnWidthWeight
        {
            get { return columnWidthWeight; }

            set { columnWidthWeight = value; }
        }

        public int ColumnWidth
        {
            get { return columnWidth; }

            set { this.columnWidth = value; }
        }
    }

    public class ListBoxItem
    {
        public const string NameFieldName = "name";

        private string itemValue;

        private string iconPath;

        private string description;

        private bool selected;

        bool enabled=true;
        bool visible = true;
        /// <summary>
        /// Every constructor adds a "name" entry, even when the value is null.
        /// </summary>
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public ListBoxItem()
            : this(null)
        {
        }

        public ListBoxItem(string value)
        {
            this.itemValue = value;

           // With one argument the value is also the display name. ListBoxItem("x") gives Value
           // "x" and Name "x".
           this.properties.Add(NameFieldName, value);
        }
        
        /// <summary>
        /// The value and the display name are kept apart. ("42", "Sales") gives Value "42" and Name
        /// "Sales".
        /// </summary>
        public ListBoxItem(string value, string itemTitle)
        {
            this.itemValue = value;

            this.properties.Add(NameFieldName, itemTitle);
        }

        public string IconPath
        {
            get { return iconPath; }
            set { iconPath = value; }
        }

        public string Description
        {
            get { return description; }

            set { description = value; }
        }

        public string Name
        {
            get
            {
                object name;

                // Returns null when the "name" key is missing. Throws InvalidCastException if a
                // non-string was stored under it.
                if (Properties.TryGetValue(NameFieldName, out name))
                    return (string)name;

                return null;
            }

            // The indexer adds the key or overwrites it, so setting Name never fails on an
            // existing entry.
            set { Properties[NameFieldName] = value; }
        }

        public string Value
        {
            get { return itemValue; }

            set { itemValue = value; }
        }

        public bool Selected
        {
            get { return selected; }

            set { this.selected = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public Dictionary<string, object> Properties
        {
            get { return properties; }
            // Replacing the dictionary also replaces where Name is read and written. Setting it to
            // null makes Name throw.
            set { properties = value; }
        }

        protected T GetPropertyValue<T>(string propertyName)
        {
            return GetPropertyValue(propertyName, default(T));
        }

        /// <summary>
        /// Returns defaultValue only when the key is absent. A stored value of the wrong type
        /// throws InvalidCastException, and a stored null with a value-type T throws
        /// NullReferenceException.
        /// </summary>
        protected T GetPropertyValue<T>(string propertyName, T defaultValue)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            object value;

            if (!properties.TryGetValue(propertyName, out value))
            {
                return defaultValue;
            }

            return (T)value;
        }
    }
}
