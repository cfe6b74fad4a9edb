namespace Daldalio.Adaxes.Web.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.Script.Serialization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Daldalio.Adaxes;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Directory;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.UI;
    using Daldalio.Adaxes.Web.UI.Core;
    using Daldalio.Adaxes.Web.UI.Utils;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents the browse directory rollup button control that allows controlling its parent node collapsed / expanded state and serializing/deserializing its data.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    [ClientScriptComponentType("Daldalio.Adaxes.BrowseDirectoryRollupButtonControl")]
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/BrowseDirectoryRollupButtonControl.js")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class BrowseDirectoryRollupButton : TreeViewRollupButton
    {
        /// <summary>
        /// Created lazily on first read of Roots, so a control that never touches Roots keeps this
        /// null.
        /// </summary>
        private Collection<BrowseDirectoryRoot> roots;

        private static JavaScriptSerializer jsonSerializer;

        /// <summary>
        /// When null, GetConstructRootsArguments builds the arguments from Roots and ObjectTypes on
        /// every call.
        /// </summary>
        private IDictionary<string, object> constructRootsArguments;

        /// <summary>
        /// Gets or sets the arguments for calling method "ConstructRootNodes" when the rollup button is re-rendered.<br/>
        /// If ConstructRootsArguments isn't specified, there will be generated appropriate arguments based on the Roots property.<br/>
        /// The dictionary with arguments can't contain null keys.
        /// </summary>
        /// <value>The arguments for calling method "ConstructRootNodes".</value>
        public IDictionary<string, object> ConstructRootsArguments
        {
            get { return constructRootsArguments; }
            set { constructRootsArguments = value; }
        }

        /// <summary>
        /// Gets or sets an array of object types that can have child objects in the directory.<br/>
        /// The most probable cases of having child object are that an object is a container or it belongs to an Adaxes business unit.<br/>
        /// The setter sorts its value for the best performance of some client side methods.
        /// </summary>
        /// <value>An array of object types that can have child objects in the directory.</value>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] ContainerObjectTypes
        {
            get
            {
                return ViewStateAccessor.GetArrayValue<string>("ContainerObjectTypes");
            }
            set
            {
                // A null value is stored as null, so the getter can return null and the binary
                // search in CanNodeContainChildren would then be called with a null array.
                string[] containerObjectTypes = null;
                if (value != null)
                {
                    // The array is cloned before sorting so that the caller's array is never
                    // reordered.
                    containerObjectTypes = (string[])value.Clone();
                    // The sort must use the same OrdinalIgnoreCase comparer that
                    // CanNodeContainChildren passes to Array.BinarySearch, or the search can miss
                    // types that are present.
                    Array.Sort(containerObjectTypes, StringComparer.OrdinalIgnoreCase);
                }
                ViewStateAccessor.SetArrayValue("ContainerObjectTypes", containerObjectTypes);
            }
        }

        /// <summary>
        ///  Gets or sets an array of source object types to be displayed by the control.
        /// </summary>
        /// <value>An array of source object types to be displayed by the control.</value>
        [TypeConverter(typeof(StringArrayConverter))]
        public string[] ObjectTypes
        {
            get
            {
                return ViewStateAccessor.GetArrayValue<string>("ObjectTypes");
            }
            set
            {
                ViewStateAccessor.SetArrayValue("ObjectTypes", value);
            }
        }

        /// <summary>
        /// Gets a collection of roots to display in the control.
        /// </summary>
        /// <value>A collection of roots to display in the control.</value>
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Collection<BrowseDirectoryRoot> Roots
        {
            get
            {
                if (roots == null)
                {
                    roots = new Collection<BrowseDirectoryRoot>();
                }
                return roots;
            }
        }

        /// <summary>
        /// Gets a JavaScript serializer with the converters for tree view node infos and directory object infos.
        /// </summary>
        /// <value>The JavaScript serializer.</value>
        public new static JavaScriptSerializer JsonSerializer
        {
            get
            {
                // Two threads may both build a serializer; CompareExchange publishes only the
                // first one, and every caller then reads the shared field rather than its own
                // local copy.
                if (jsonSerializer == null)
                {
                    var serializer = new JavaScriptSerializer(PlainTypeResolver.Instance);
                    var converters = new List<JavaScriptConverter>();

                    converters.Add(new TreeViewNodeInfoConverter());
                    converters.Add(new DirectoryObjectInfoConverter());
                    serializer.RegisterConverters(converters);

                    System.Threading.Interlocked.CompareExchange(ref BrowseDirectoryRollupButton.jsonSerializer, serializer, null);
                }
                return BrowseDirectoryRollupButton.jsonSerializer;
            }
        }

        internal ExecutionContext ExecutionContext
        {
            get
            {
                return PageAsViewBase.ExecutionContext;
            }
        }

        private IViewBase PageAsViewBase
        {
            get
            {
                // The execution context comes from the page, so the control only works on pages
                // that implement IViewBase and throws NotSupportedException on any other page.
                IViewBase viewBase = Page as IViewBase;
                if (viewBase == null)
                {
                    throw new NotSupportedException();
                }
                return viewBase;
            }
        }

        /// <summary>
        /// As a mutator, creates tree view node infos for each passed browse directory root based on the passed arguments.
        /// </summary>
        /// <param name="roots">A set of browse directory roots to create node infos for.</param>
        /// <param name="executionContext">The execution context, which is used for root binding.</param>
        /// <param name="objectTypes">A set of source object types to be displayed by the control.</param>
        /// <returns>A collection of created nodes.</returns>
        public static ICollection<TreeViewNodeInfo> CreateRootNodes(ICollection<BrowseDirectoryRoot> roots, ExecutionContext executionContext, ICollection<string> objectTypes)
        {
            if (roots == null)
            {
                throw new ArgumentNullException("roots");
            }
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }
            if (objectTypes == null)
            {
                throw new ArgumentNullException("objectTypes");
            }

            // One node info is produced per root, in the collection's enumeration order; an empty
            // roots collection gives an empty result.
            var nodeInfos = new List<TreeViewNodeInfo>();
            foreach (var root in roots)
            {
                nodeInfos.Add(root.CreateNodeInfo(executionContext, objectTypes));
            }

            return nodeInfos;
        }

        /// <summary>
        /// As a mutator, fetches on demand and creates child nodes for the passed node info of a directory object.
        /// </summary>
        /// <param name="nodeInfo">The tree view node info of a directory object to fetch and create child object nodes for.</param>
        /// <param name="executionContext">The execution context, which is used for fetching child objects from the directory.</param>
        /// <param name="objectTypes">A set of source object types to be displayed by the control.</param>
        /// <returns>An array of the created child node infos.</returns>
        public static ICollection<TreeViewNodeInfo> FetchChildObjects(TreeViewNodeInfo nodeInfo, ExecutionContext executionContext, ICollection<string> objectTypes)
        {
            #region Params.Check

            if (nodeInfo == null)
            {
                throw new ArgumentNullException("nodeInfo");
            }
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }
            if (objectTypes == null)
            {
                throw new ArgumentNullException("objectTypes");
            }

            #endregion

            // Prevent redundant bindings that child objects don't exist.
            var childNodes = new List<TreeViewNodeInfo>();
            // With no object types the one-level filter would have nothing to OR together, so the
            // directory is not queried at all and an empty read-only list is returned.
            if (objectTypes.Count == 0)
            {
                return childNodes.AsReadOnly();
            }

            // The cast assumes every node passed here carries DirectoryObjectExtraInfo; error
            // nodes are created with null extra info, so they must never be expanded.
            var nodeInfoData = (DirectoryObjectExtraInfo)nodeInfo.ExtraInfo;

            ICollection<DirectoryObjectInfo> objects;
            // Business unit members are found with their own search filter over a subtree, so
            // objectTypes is not used on this branch.
            if (StringComparer.OrdinalIgnoreCase.Equals(nodeInfoData.ObjectInfo.Type, "adm-BusinessUnit"))
            {
                objects = GetBusinessUnitMembers(nodeInfoData.ObjectInfo.Path, executionContext);
            }
            else
            {
                objects = GetChildObjects(nodeInfoData.ObjectInfo.Path, executionContext, objectTypes);
            }

            // Only when the parent asks for it is the result copied and sorted; otherwise the
            // directory search order is kept.
            if (nodeInfoData.SortByObjectType)
            {
                var sorted = new List<DirectoryObjectInfo>(objects);
                if (nodeInfoData.SortDirection == SortDirection.Ascending)
                {
                    sorted.Sort(DirectoryObjectTypeComparer.AscComparer);
                }
                else
                {
                    sorted.Sort(DirectoryObjectTypeComparer.DescComparer);
                }
                objects = sorted;
            }

            foreach (var objectInfo in objects)
            {
                // An object whose type is null or unknown to the web configuration gets null icons
                // instead of failing.
                DirectoryObjectType objectType = null;
                if (objectInfo.Type != null)
                {
                    objectType = WebConfig.Current.GetObjectType(objectInfo.Type);
                }

                string icon = null;
                string expandedIcon = null;
                if (objectType != null)
                {
                    if (objectInfo.Disabled)
                    {
                        icon = objectType.GetIcon(DirectoryObjectIconType.SmallDisabled);
                    }
                    else
                    {
                        icon = objectType.GetIcon(DirectoryObjectIconType.Small);
                    }
                    expandedIcon = objectType.GetIcon(DirectoryObjectIconType.Expanded);
                }

                DirectoryObjectExtraInfo extraInfo = null;
                // Error entries (size limit, time limit, COM errors) get no extra info, so they
                // can be shown but carry no directory object to expand.
                if (!objectInfo.IsError)
                {
                    // Each child inherits the parent's sorting settings, so the same ordering
                    // applies all the way down the tree.
                    extraInfo = new DirectoryObjectExtraInfo(objectInfo, nodeInfoData.SortByObjectType, nodeInfoData.SortDirection);
                }
                var childNodeInfo = new TreeViewNodeInfo(
                    HtmlUtils.EnsureStringIsNotOnlySpaces(objectInfo.Name),
                    icon,
                    expandedIcon,
                    false,
                    (string)objectInfo.GetSingleValueProperty("description"),
                    extraInfo);

                childNodes.Add(childNodeInfo);
            }

            return childNodes.AsReadOnly();
        }

        /// <summary>
        /// Adds the object types, the container object types and the arguments for constructing the roots to the script descriptor.
        /// </summary>
        /// <param name="descriptor">The server-side control description.</param>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("objectTypes", ObjectTypes);
            descriptor.AddProperty("containerObjectTypes", ContainerObjectTypes);
            // The arguments are serialized to a JSON string here and placed into the descriptor as
            // a single string property.
            descriptor.AddProperty("constructRootsArgs", JsonSerializer.Serialize(GetConstructRootsArguments()));
        }

        /// <summary>
        /// Creates the root nodes based on <see cref="BrowseDirectoryRollupButton.Roots" /> and <see cref="BrowseDirectoryRollupButton.ObjectTypes" />.
        /// </summary>
        /// <returns>A collection of the root nodes.</returns>
        protected override ICollection<TreeViewNodeInfo> CreateRootNodes()
        {
            return CreateRootNodes(Roots, ExecutionContext, ObjectTypes);
        }

        /// <summary>
        /// Indicates whether the node can have child nodes i.e. its extra info contains an object that is a container or belongs to an Adaxes business unit.
        /// </summary>
        /// <param name="nodeInfo">The node info to examine whether it can contain children.</param>
        /// <returns>Returns true if it can, and false otherwise.</returns>
        protected override bool CanNodeContainChildren(TreeViewNodeInfo nodeInfo)
        {
            if (nodeInfo == null)
            {
                throw new ArgumentNullException("nodeInfo");
            }
            var extraInfo = (DirectoryObjectExtraInfo)nodeInfo.ExtraInfo;
            // An object with no type is treated as expandable, so it is offered for expansion
            // rather than hidden.
            if (string.IsNullOrEmpty(extraInfo.ObjectInfo.Type))
            {
                return true;
            }

            return Array.BinarySearch(ContainerObjectTypes, extraInfo.ObjectInfo.Type, StringComparer.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Deserializes the tree view node info after callback has been completed.
        /// </summary>
        /// <param name="serializedData">The serialized data i.e. a tree view node info.</param>
        /// <returns>The deserialized tree view node info.</returns>
        protected override TreeViewNodeInfo DeserializeNodeInfo(string serializedData)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serializedData, "serializedData");

            return JsonSerializer.Deserialize<TreeViewNodeInfo>(serializedData);
        }

        /// <summary>
        /// Serializes the tree view node info for providing it in callback's client context.
        /// </summary>
        /// <param name="nodeInfo">The tree view node info to serialize.</param>
        /// <returns>A serialized tree view node info.</returns>
        protected override string SerializeNodeInfo(TreeViewNodeInfo nodeInfo)
        {
            if (nodeInfo == null)
            {
                throw new ArgumentNullException("nodeInfo");
            }
            return JsonSerializer.Serialize(nodeInfo);
        }

        private static ICollection<DirectoryObjectInfo> GetBusinessUnitMembers(AdsPath businessUnitPath, ExecutionContext context)
        {
            // The business unit is bound with the current user's credential, so the members
            // returned depend on that user's rights.
            var businessUnitObject = AdmObjectFactory.GetObject<IAdmTop>(businessUnitPath, context.CurrentUser.Identity.Credential, default(ADS_AUTHENTICATION_ENUM));

            bool isSizeLimit;
            string filter = AdsiHelper.GetSearchFilterForBusinessUnitMembers(businessUnitObject, WebConfig.Current.TreeViewSubnodesSizeLimit, out isSizeLimit);
            // An empty filter means there is nothing to search for, and an empty array is returned
            // without running a search.
            if (string.IsNullOrEmpty(filter))
            {
                return new DirectoryObjectInfo[0];
            }

            var dalc = new DirectoryObjectInfoDalc(context);
            var membersInfo = dalc.SearchObjects(
                businessUnitPath.ToString(),
                filter,
                ADS_SCOPEENUM.ADS_SCOPE_SUBTREE,
                new string[] { "objectClass", "description" },
                null,
                null,
                true);

            if (isSizeLimit)
            {
                // The result is copied into a new List before the size-limit error node is
                // appended to it.
                membersInfo = new List<DirectoryObjectInfo>(membersInfo);
                var errorInfo = DirectoryObjectInfo.CreateErrorInfo(
                    global::Resources.Strings.SizeLimitExceeded,
                    global::Resources.Strings.BusinessUnitSizeLimitDescription);
                membersInfo.Add(errorInfo);
            }

            return membersInfo;
        }

        private static ICollection<DirectoryObjectInfo> GetChildObjects(AdsPath parentPath, ExecutionContext context, ICollection<string> objectTypes)
        {
            try
            {
                var dalc = new DirectoryObjectInfoDalc(context);
                // For example, types "user" and "group" produce one filter that ORs
                // objectCategory=user with objectCategory=group.
                var filter = FilterBuilder.CreateOrred("objectCategory", objectTypes);
                var infos = dalc.SearchObjects(
                    parentPath.ToString(),
                    filter,
                    ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL,
                    new string[] { "objectClass", "description" },
                    null,
                    null,
                    WebConfig.Current.TreeViewSubnodesSizeLimit,
                    false);
                // The size-limit and time-limit flags are read from the same dalc after the
                // search, so both error nodes can be appended to the one result.
                if (dalc.IsSizeLimitExceeded)
                {
                    infos.Add(
                        DirectoryObjectInfo.CreateErrorInfo(
                            global::Resources.Strings.SizeLimitExceeded,
                            global::Resources.Strings.SizeLimitConfig));
                }
                if (dalc.IsTimeLimitExceeded)
                {
                    infos.Add(
                        DirectoryObjectInfo.CreateErrorInfo(global::Resources.Strings.TimeLimitExceeded, null));
                }
                return infos;
            }
            catch (COMException x)
            {
                var collection = new List<DirectoryObjectInfo>();
                // These two Win32 codes are shown with the generic ErrorBrowseObject text; any
                // other COM error shows its own message as a single error node.
                if (x.ErrorCode == ComHresult.FromWin32(8240) ||
                    x.ErrorCode == ComHresult.FromWin32(8202))
                {
                    collection.Add(
                        DirectoryObjectInfo.CreateErrorInfo(global::Resources.Strings.ErrorBrowseObject, null));
                }
                else
                {
                    collection.Add(DirectoryObjectInfo.CreateErrorInfo(x.Message, null));
                }

                return collection;
            }
        }

        private IDictionary<string, object> GetConstructRootsArguments()
        {
            // Explicit arguments take precedence over anything derived from Roots, and are
            // returned as given.
            if (constructRootsArguments != null)
            {
                return constructRootsArguments;
            }

            var arguments = new Dictionary<string, object>();
            arguments.Add("serializedRoots", JsonSerializer.Serialize(Roots));
            arguments.Add("objectTypes", ObjectTypes);

            return arguments;
        }

        /// <summary>
        /// Provides logic for comparing two DirectoryObjectInfo objects based on their Type.
        /// </summary>
        private class DirectoryObjectTypeComparer : Comparer<DirectoryObjectInfo>
        {
            private SortDirection typeSortDirection;

            public DirectoryObjectTypeComparer(SortDirection typeSortDirection)
            {
                this.typeSortDirection = typeSortDirection;
            }
            
            public static DirectoryObjectTypeComparer AscComparer
            {
                get { return BrowseDirectoryRollupButton.DirectoryObjectTypeComparer.ascComparer; }
            }

            public static DirectoryObjectTypeComparer DescComparer
            {
                get { return BrowseDirectoryRollupButton.DirectoryObjectTypeComparer.descComparer; }
            }

            public override int Compare(DirectoryObjectInfo x, DirectoryObjectInfo y)
            {
                // Nulls sort first; equal types fall back to an ascending, case-insensitive name
                // order whatever the type direction.
                if (x == null && y == null)
                {
                    return 0;
                }
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }

                var typeCompare = StringComparer.OrdinalIgnoreCase.Compare(x.Type, y.Type);
                if (typeCompare != 0)
                {
                    if (this.typeSortDirection == SortDirection.Ascending)
                    {
                        return typeCompare;
                    }
                    // Only the type order is reversed for descending sorts; names inside one type
                    // stay ascending.
                    return (-typeCompare);
                }

                return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
            }

            private static readonly DirectoryObjectTypeComparer ascComparer = new DirectoryObjectTypeComparer(SortDirection.Ascending);

            private static readonly DirectoryObjectTypeComparer descComparer = new DirectoryObjectTypeComparer(SortDirection.Descending);
        }
    }
}
