namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represent data items for grid view rows.
    /// It is lightweight object without redundant information.
    /// </summary>
    public class GridViewRowDataItem
    {
        #region Constants and Fields

        /// <summary>
        /// The icon.
        /// </summary>
        private string icon;

        /// <summary>
        /// The key.
        /// </summary>
        private string key;

        /// <summary>
        /// The name.
        /// </summary>
        private string name;

        /// <summary>
        /// The display name of the parent.
        /// </summary>
        private string parentDisplayName;

        /// <summary>
        /// The type.
        /// </summary>
        private string type;

        /// <summary>
        /// The values.
        /// </summary>
        private Dictionary<string, object> values;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:GridViewRowDataItem"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="name">The name.</param>
        /// <param name="parentDisplayName">The display name of the parent.</param>
        /// <param name="type">The type.</param>
        public GridViewRowDataItem(string key, string icon, string name, string parentDisplayName, string type)
        {
            // Init rejects a null key, so every item built through this constructor has a key.
            this.Init(key, icon, name, parentDisplayName, type);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GridViewRowDataItem"/> class.
        /// Creates object without init.
        /// </summary>
        protected GridViewRowDataItem()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public string Icon
        {
            get { return this.icon; }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key
        {
            get { return this.key; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets display name of the parent.
        /// </summary>
        public string ParentDisplayName
        {
            get { return this.parentDisplayName; }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public string Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Gets values.
        /// </summary>
        public IDictionary<string, object> Values
        {
            get { return this.values; }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Performs initializing of this instance.
        /// </summary>
        /// <param name="keyArg">The key argument.</param>
        /// <param name="iconArg">The icon argument.</param>
        /// <param name="nameArg">The name argument.</param>
        /// <param name="parentDisplayNameArg">Display name of the parent argument.</param>
        /// <param name="typeArg">The type argument.</param>
        protected void Init(string keyArg, string iconArg, string nameArg, string parentDisplayNameArg, string typeArg)
        {
            // Key is the only required value; icon, name, parent name and type may be null.
            if (keyArg == null)
            {
                throw new ArgumentNullException("keyArg");
            }

            this.key = keyArg;

            this.icon = iconArg;
            this.name = nameArg;
            this.parentDisplayName = parentDisplayNameArg;
            this.type = typeArg;

            // Value lookups ignore case, so "mailNickname" and "MAILNICKNAME" refer to the same
            // entry. Each call to Init starts with an empty dictionary.
            this.values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion
    }
}
