namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    using System;
    using System.Collections.Generic;
    using global::Resources;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    
    /// <summary>
    /// Provides a ListBox that is able to load Exchange configuration objects
    /// </summary>
    public abstract class ExchangeConfigObjectListBox : ListBox
    {
        private const string ExchangeOrganizationColumnName = "organizationName";
        /// <summary>
        /// Holds owner recipient paths; null means no owner is set, and the array is never handed
        /// out or taken in without copying.
        /// </summary>
        private AdsPath[] recipientPaths;

        protected ExchangeConfigObjectListBox() : base()
        {
            this.ShowHeader = true;
            this.ShowIcons = true;
            this.ItemNameColumnTitle = ManageDirectoryStrings.Name;
            // Virtual call from the constructor: overrides run before a derived constructor body,
            // so they must not rely on fields that the derived constructor sets.
            this.AddColumns();
        
            // The organization column is added after the derived columns, so it is always the last
            // column.
            ListBoxColumn orgNameColumn = new ListBoxColumn(ExchangeOrganizationColumnName, ManageDirectoryStrings.OrganizationName, 1);
            this.Columns.Add(orgNameColumn);
        }

        /// <summary>
        /// Gets the name of the callback request handler.
        /// </summary>
        /// <returns>The name of the callback request handler.</returns>
        protected override string CallbackRequestHandlerKey
        {
            get
            {
                return "ExchangeConfigObjectListBoxHandler";
            }
        }

        /// <summary>
        /// Adds the additional callback operation arguments.
        /// </summary>
        /// <param name="arguments">Arguments that are passed to the callback operation.</param>
        protected override void AddCallbackOperationArguments(IDictionary<string, object> arguments)
        {
            #region Contract
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments");
            }
            #endregion

            base.AddCallbackOperationArguments(arguments);

            // The argument is omitted entirely when no owner is set, not sent as an empty array.
            if (this.recipientPaths != null)
            {
                arguments.Add("RecipientPaths", Array.ConvertAll<AdsPath, string>(this.recipientPaths, new Converter<AdsPath, string>(x => x.ToString())));
            }
        }
        
        /// <summary>
        /// Gets or sets the owner recipient object for objects that need to acquire info from the owner e.g. DAG members list
        /// </summary>
        /// <value>
        /// The owner recipient object
        /// </value>
        public AdsPath RecipientPath
        {
            get
            {
                // An empty array is reported as null, the same as no owner.
                if (this.recipientPaths == null || this.recipientPaths.Length == 0)
                {
                    return null;
                }

                return this.recipientPaths[0];
            }

            set
            {
                if (value == null)
                {
                    this.recipientPaths = null;
                    return;
                }
                
                // Setting a single path replaces any list that was set before with a one-element
                // array.
                this.recipientPaths = new AdsPath[] { value };
            }
        }

        /// <summary>
        /// Gets or sets the owner recipients objects for objects that need to acquire info from the owner e.g. DAG members list
        /// </summary>
        /// <value>
        /// The owner recipients objects.
        /// </value>
        public AdsPath[] RecipientPaths
        {
            get
            {
                if (this.recipientPaths == null)
                {
                    return null;
                }

                // Returns a copy, so callers cannot change the stored paths by editing the
                // returned array.
                return (AdsPath[])this.recipientPaths.Clone();
            }

            set
            {
                if (value == null)
                {
                    this.recipientPaths = null;
                    return;
                }

                // Stores a copy of the caller's array. It is a shallow copy, so the path objects
                // themselves are shared.
                this.recipientPaths = (AdsPath[])value.Clone();
            }
        }

        /// <summary>
        /// Gets the Exchange Organization object column.
        /// </summary>
        /// <exception cref="InvalidOperationException">The column was not found.</exception>
        protected ListBoxColumn ExchangeOrganizationColumn
        {
            get
            {
                ListBoxColumn column = GetColumnByName(ExchangeOrganizationColumnName);

                if (column == null)
                {
                    // The constructor always adds this column, so this is reached only if the
                    // column collection was changed afterwards.
                    throw new InvalidOperationException();
                }

                return column;
            }
        }

        /// <summary>
        /// Adds the columns.
        /// </summary>
        protected virtual void AddColumns()
        {
        }
    }
}
