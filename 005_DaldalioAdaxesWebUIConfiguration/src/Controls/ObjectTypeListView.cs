using System.Collections.Generic;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

using Adsi = Daldalio.Adaxes.Interop.Adsi;
using Schema = Daldalio.Adaxes.Interop.Adsi.Schema;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    /// <summary>
    /// Provides a view of a list of object types.
    /// </summary>
    internal class ObjectTypeListView : ListViewEx
    {
        private Schema.IAdmServiceSchema serviceSchema;

        private List<string> defaultObjectTypes;
        private List<string> objectTypesToExclude;

        private HashSet<string> checkedObjectTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectTypeListView"/> class.
        /// </summary>
        public ObjectTypeListView()
        {
            this.HeaderStyle = ColumnHeaderStyle.None;
            this.View = View.Details;

            this.defaultObjectTypes = new List<string>();
            this.objectTypesToExclude = new List<string>();

            this.checkedObjectTypes = new HashSet<string>();
        }

        /// <summary>
        /// Gets the default object types to show.
        /// </summary>
        /// <value>The default object types.</value>
        public List<string> DefaultObjectTypes
        {
            // The returned list is the live field, so callers fill it in place; changes take
            // effect on the next ShowObjectTypes.
            get { return this.defaultObjectTypes; }
        }

        /// <summary>
        /// Gets the object types to exclude from showing.
        /// </summary>
        /// <value>The object types to exclude.</value>
        public List<string> ExcludeObjectTypes
        {
            // Also live; exclusions apply on the next rebuild.
            get { return this.objectTypesToExclude; }
        }

        /// <summary>
        /// Initializes the object type list view.
        /// </summary>
        /// <param name="type">The type of the web interface configuration
        /// which should be used for object type image list.</param>
        /// <param name="serviceSchemaArg">The
        /// <see cref="Schema.IAdmServiceSchema"/> object.</param>
        public void Initialize(string type, Schema.IAdmServiceSchema serviceSchemaArg)
        {
            // The schema must be set before ShowObjectTypes, since display names and the full type
            // list come from it.
            this.serviceSchema = serviceSchemaArg;

            WebInterfaceConfiguration webInterfaceConfiguration =
                WebInterfaceConfigurationManager.Instance.GetConfiguration(type);

            if (webInterfaceConfiguration != null)
            {
                // Icons are set only when a configuration exists for this type; otherwise items
                // get no image key.
                this.SmallImageList = webInterfaceConfiguration.ObjectTypeImageList.GetImageList();
            }
        }

        /// <summary>
        /// Gets the list of checked object types.
        /// </summary>
        /// <returns>The list of object types.</returns>
        public IList<string> GetCheckedObjectTypes()
        {
            List<string> objectTypes = new List<string>();

            foreach (ListViewItem item in this.Items)
            {
                if (item.Checked)
                {
                    objectTypes.Add(item.Name);
                }
            }
            return objectTypes;
        }

        /// <summary>
        /// Sets the list of checked object types.
        /// </summary>
        /// <param name="objectTypes">
        /// The list of object types.
        /// </param>
        public void SetCheckedObjectTypes(IList<string> objectTypes)
        {
            // Replaces any pending selection; it is applied only by the next call to
            // ShowObjectTypes, merged with whatever is ticked at that moment.
            this.checkedObjectTypes = new HashSet<string>(objectTypes);
        }

        /// <summary>
        /// Shows object types in the list view.
        /// 
        /// This methods adds a set of items to the list view, item for each object type.
        /// </summary>
        /// <param name="showAll">true, to add all object types from schema;
        /// otherwize, only <see cref="defaultObjectTypes" /> will be added.</param>
        public void ShowObjectTypes(bool showAll)
        {
            // save current checked object types if list view is not empty
            this.checkedObjectTypes.UnionWith(this.GetCheckedObjectTypes());

            // initialize the controll
            this.Items.Clear();

            // create list view item for each object type and adds it to
            // the list view
            IList<string> objectTypes = showAll ? this.GetAllObjectTypes() : this.defaultObjectTypes;
            // Excluded types are skipped here only; they can still appear through the restore step
            // when they were checked.
            foreach (string objectType in objectTypes)
            {
                // if object type was not excluded in the <see cref="ExcludeObjectTypes" />
                if (!this.objectTypesToExclude.Contains(objectType))
                {
                    this.AddObjectTypeItemImpl(objectType);
                }
            }

            // restore checked object types if any
            foreach (string objectType in this.checkedObjectTypes)
            {
                // Restored types are added even when the current view filtered them out, so a
                // checked type stays visible after switching from all types to defaults or when it
                // is in the exclude list.
                ListViewItem item = AddObjectTypeItem(objectType);
                item.Checked = true;
            }
            // The saved set is emptied after restoring, so ticks the user removes later are not
            // brought back by the next rebuild; the ticked items now carry that state.
            this.checkedObjectTypes.Clear();
        }

        /// <summary>
        /// Adds the object type item to the list view.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>The <see cref="ListViewItem"/> object represented added object type.</returns>
        public ListViewItem AddObjectTypeItem(string objectType)
        {
            // Lookup is by display text, not by item name, so two types with the same display name
            // are treated as one and the first item found is returned.
            ListViewItem item = (this.Items.Count > 0)
                ? this.FindItemWithText(
                    WebInterfaceSchemaHelper.GetObjectTypeDisplayName(objectType, this.serviceSchema),
                    false, 0, false)
                : null;

            if (item != null)
            {
                return item;
            }

            item = this.AddObjectTypeItemImpl(objectType);

            return item;
        }

        /// <summary>
        /// Adds a new list view item to the list view
        /// </summary>
        /// <param name="objectType">The object type to add.</param>
        private ListViewItem AddObjectTypeItemImpl(string objectType)
        {
            ListViewItem item = new ListViewItem(WebInterfaceSchemaHelper.GetObjectTypeDisplayName(objectType, this.serviceSchema));

            // The item name holds the raw object type, and GetCheckedObjectTypes returns these
            // names rather than display texts.
            item.Name = objectType;

            if (this.SmallImageList != null)
            {
                if (this.SmallImageList.Images.ContainsKey(objectType))
                {
                    item.ImageKey = objectType;
                }
                else
                {
                    // Types with no own icon fall back to the "unknown" key, which must exist in
                    // the image list for an icon to show.
                    item.ImageKey = "unknown";
                }
            }

            this.Items.Add(item);

            return item;
        }

        /// <summary>
        /// Gets a collection of all object types from schema.
        /// </summary>
        /// <returns>A collection of all object types from schema.</returns>
        private IList<string> GetAllObjectTypes()
        {
            // Without a schema, or when reading its classes fails, the default list is returned,
            // so showing all types degrades to the defaults.
            if (this.serviceSchema == null)
            {
                return this.defaultObjectTypes;
            }

            Interop.Adsi.PersistentObjects.IADsCollection classes;
            try
            {
                classes = this.serviceSchema.Classes;
            }
            catch (System.Exception)
            {
                // Any exception from the schema is swallowed here; the caller cannot tell that a
                // fallback happened.
                return this.defaultObjectTypes;
            }
                   
            List<string> classNames = new List<string>();

            // Only classes the helper marks as shown in the UI are included, by their LDAP display
            // name.
            foreach (Schema.IAdmClass classObject in classes)
            {
                if (WebInterfaceSchemaHelper.ShowObjectTypeInUi(classObject))
                {
                    classNames.Add(((Schema.IAdmSchemaObject)classObject).LdapDisplayName);
                }
            }

            return classNames;
        }
    }
}
