/*
 * Builds a rollup tree of the current user's favorites. It has one "My Favorites" root, with child
 * containers and, unless ShowOnlyContainers is set, favorite objects. Each node is a
 * TreeViewNodeInfo whose extra info tells containers apart from objects. Containers carry their
 * path of names from the root; objects carry directory object info, or null when the object is
 * unavailable. The node overrides round-trip nodes through JSON with one shared serializer, which
 * uses a custom type resolver and converters. GetContainerNodes finds a container by path and
 * fetches properties; if the fetch fails, it refreshes stored names from the directory and tries
 * to save the favorites, logging a COM failure as a warning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.UI.Core;
using Resources;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/FavoritesRollupButtonControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.FavoritesRollupButtonControl")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class FavoritesRollupButton : TreeViewRollupButton
    {
        #region Events

        /// <summary>
        /// manageFavoritesButton is assigned only in PopulateFooterPanel. EnsureChildControls runs
        /// first so the child controls are built before handlers are attached to the button's
        /// Click.
        /// </summary>
        public event EventHandler ManageFavorites
        {
            add
            {
                EnsureChildControls();
                this.manageFavoritesButton.Click += value;
            }
            remove
            {
                EnsureChildControls();
                manageFavoritesButton.Click -= value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Sent to the client script; reads true until set otherwise.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("canContainerInitiatePostBack")]
        [DefaultValue(true)]
        public bool CanContainerInitiatePostBack
        {
            get
            {
                return ViewStateAccessor.GetValue("CanContainerInitiatePostBack", true);
            }
            set
            {
                ViewStateAccessor.SetValue("CanContainerInitiatePostBack", value);
            }
        }

        /// <summary>
        /// No DefaultValue attribute, but the getter still falls back to true.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("canUnavailableObjectInitiatePostBack")]
        public bool CanUnavailableObjectInitiatePostBack
        {
            get
            {
                return ViewStateAccessor.GetValue("CanUnavailableObjectInitiatePostBack", true);
            }
            set
            {
                ViewStateAccessor.SetValue("CanUnavailableObjectInitiatePostBack", value);
            }
        }

        /// <summary>
        /// Used for the root node and for every container node built by GetContainerNodes.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("favoriteContainerIcon")]
        [DefaultValue("")]
        public string FavoriteContainerIcon
        {
            get
            {
                return ViewStateAccessor.GetValue("FavoriteContainerIcon", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("FavoriteContainerIcon", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("favoriteContainerBusyIcon")]
        [DefaultValue("")]
        public string FavoriteContainerBusyIcon
        {
            get
            {
                return ViewStateAccessor.GetValue("FavoriteContainerBusyIcon", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("FavoriteContainerBusyIcon", value);
            }
        }

        /// <summary>
        /// Lazily builds one serializer shared by all instances and requests. The resolver writes
        /// short type ids, and the converters handle both extra-info types, DirectoryObjectInfo and
        /// TreeViewNodeInfo.
        /// </summary>
        public static JavaScriptSerializer JsonSerializer
        {
            get
            {
                if (jsonSerializer == null)
                {
                    JavaScriptSerializer serializer =
                        new JavaScriptSerializer(new FavoritesTypeResolver());
                    serializer.RegisterConverters(
                        new JavaScriptConverter[]{
                            new FavoriteContainerExtraInfoConverter(),
                            new FavoriteObjectExtraInfoConverter(),
                            new DirectoryObjectInfoConverter(),
                            new TreeViewNodeInfoConverter()});

                    // Several threads may each build a serializer, but CompareExchange stores only
                    // the first one. A losing thread's instance is dropped, and every caller
                    // returns the stored field.
                    System.Threading.Interlocked.CompareExchange<JavaScriptSerializer>(
                        ref jsonSerializer, serializer, null);
                }

                return jsonSerializer;
            }
        }

        /// <summary>
        /// Reads and writes the footer button directly, so the value lives on the button rather
        /// than in this control's ViewStateAccessor.
        /// </summary>
        [DefaultValue("")]
        public string ManageFavoritesButtonCssClass
        {
            get
            {
                EnsureChildControls();
                return manageFavoritesButton.CssClass;
            }
            set
            {
                EnsureChildControls();
                manageFavoritesButton.CssClass = value;
            }
        }

        /// <summary>
        /// Maps directly onto the footer button's Visible.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowManageFavoritesButton
        {
            get
            {
                EnsureChildControls();
                return manageFavoritesButton.Visible;
            }
            set
            {
                EnsureChildControls();
                manageFavoritesButton.Visible = value;
            }
        }

        /// <summary>
        /// When true, GetContainerNodes skips favorite objects, so only container nodes reach the
        /// tree.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("showOnlyContainers")]
        [DefaultValue(false)]
        public bool ShowOnlyContainers
        {
            get
            {
                return ViewStateAccessor.GetValue("ShowOnlyContainers", false);
            }
            set
            {
                ViewStateAccessor.SetValue("ShowOnlyContainers", value);
            }
        }

        /// <summary>
        /// Used as both the normal and the busy image for favorites whose SearchResult is null.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("unavailableObjectIcon")]
        [DefaultValue("")]
        public string UnavailableObjectIcon
        {
            get
            {
                return ViewStateAccessor.GetValue("UnavailableObjectIcon", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("UnavailableObjectIcon", value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a single root labeled Strings.MyFavorites whose children are filled right away
        /// from GetContainerNodes. It returns a one-element array.
        /// </summary>
        public static ICollection<TreeViewNodeInfo> CreateRootNodes(
            IAdmTop user, bool showOnlyContainers,
            string favoriteContainerIcon, string favoriteContainerBusyIcon, string unavailableObjectIcon)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            // An empty path names the root container; each level below adds one container name.
            string[] containerPath = new string[0];
            TreeViewNodeInfo info = new TreeViewNodeInfo(Strings.MyFavorites,
                favoriteContainerIcon, favoriteContainerBusyIcon, true, Strings.MyFavorites,
                new FavoriteContainerExtraInfo(containerPath));

            ICollection<TreeViewNodeInfo> children =
                GetContainerNodes(user, containerPath, showOnlyContainers,
                    favoriteContainerIcon, favoriteContainerBusyIcon, unavailableObjectIcon);
            foreach (TreeViewNodeInfo child in children)
                info.Nodes.Add(child);

            return new TreeViewNodeInfo[] { info };
        }

        /// <summary>
        /// containerPath lists container names from the root, e.g. ["Team", "Managers"]. If
        /// FindContainer finds no match, an empty list comes back instead of an error. user must
        /// also be an IAdmUser, or the cast below throws InvalidCastException.
        /// </summary>
        public static ICollection<TreeViewNodeInfo> GetContainerNodes(
            IAdmTop user, IList<string> containerPath, bool showOnlyContainers,
            string favoriteContainerIcon, string favoriteContainerBusyIcon, string unavailableObjectIcon)
        {
            if (user == null)
                throw new ArgumentNullException("user");
            if (containerPath == null)
                throw new ArgumentNullException("containerPath");

            IAdmUser userAdm = (IAdmUser)user;

            List<TreeViewNodeInfo> nodeInfos = new List<TreeViewNodeInfo>();
            IAdmFavoriteObjectContainer rootContainer = userAdm.Favorites.RootContainer;
            IAdmFavoriteObjectContainer curContainer = FavoritesUtils.FindContainer(
                rootContainer, containerPath);
            if (curContainer == null)
                return nodeInfos;

            // Fetches objectClass, userAccountControl and adm-Enabled for the container. Only the
            // ADM_FP_FETCH_FAILED status leads to refreshing names (for this container and its
            // descendants) and writing the favorites back.
            if (userAdm.Favorites.FetchProperties(ref curContainer,
                    new string[] { "objectClass", "userAccountControl", "adm-Enabled" }) ==
                ADM_FETCHPROPERTIESSTATUS_ENUM.ADM_FP_FETCH_FAILED)
            {
                LoadUpToDateValues(curContainer);

                try
                {
                    // The root container read above holds the subtree just renamed; it is assigned
                    // back before SetInfo persists the favorites.
                    userAdm.Favorites.RootContainer = rootContainer;
                    userAdm.Favorites.SetInfo();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // A failed save is not rethrown. It is wrapped with a message naming the user
                    // from its ADsPath DN and logged as a warning, and the nodes are built from
                    // the in-memory values.
                    AdsPath path = new AdsPath(((IADs)user).ADsPath);
                    string message = ExceptionHelper.FormatMessage(
                        Strings.FailedUpdateFavoritesTemplate,
                        CanonicalNameBuilder.BuildObjectName(path.DN, false));
                    DirectoryComException exThrowing =
                        new DirectoryComException(message, ex.ErrorCode, ex);
                    Logger.Log(MessageType.Warning, exThrowing);
                }
            }

            //output containers nodes
            for (int i = 0; i < curContainer.ChildContainers.Count; i++)
            {
                // Each child's path is a fresh copy of the parent path plus its own name, e.g.
                // ["Team"] + "Managers" gives ["Team", "Managers"]. The copy keeps siblings from
                // sharing one list.
                IAdmFavoriteObjectContainer childContainer =
                    (IAdmFavoriteObjectContainer)curContainer.ChildContainers.GetItem(i);

                List<string> childFolderPath =
                    new List<string>(containerPath);
                childFolderPath.Add(childContainer.Name);

                FavoriteContainerExtraInfo containerInfo =
                    new FavoriteContainerExtraInfo(childFolderPath);
                TreeViewNodeInfo nodeInfo = new TreeViewNodeInfo(childContainer.Name,
                    favoriteContainerIcon, favoriteContainerBusyIcon, false,
                    childContainer.Name, containerInfo);
                nodeInfos.Add(nodeInfo);
            }
            
            // Container nodes always come before object nodes in the result.
            if (!showOnlyContainers)
            {
                //output objects nodes
                for (int i = 0; i < curContainer.Objects.Count; i++)
                {
                    IAdmFavoriteObject favoriteObject = curContainer.Objects.GetItem(i);

                    string imageUrl = null;
                    string imageBusyUrl = null;
                    FavoriteObjectExtraInfo containerInfo;
                    // A present search result yields directory object info and icons from the
                    // configured object type. Disabled objects get the Disabled icon and others
                    // the Large icon, while the busy image is always the Busy icon. If the type is
                    // not configured, both URLs stay null.
                    if (favoriteObject.SearchResult != null)
                    {
                        AdmSearchResult searchResult = new AdmSearchResult(favoriteObject.SearchResult);
                        DirectoryObjectInfo objectInfo =
                            DirectoryObjectInfo.CreateFromSearchResult(searchResult);

                        containerInfo = new FavoriteObjectExtraInfo(objectInfo);

                        DirectoryObjectType type = WebConfig.Current.GetObjectType(objectInfo.Type);
                        if (type != null)
                        {
                            if (objectInfo.Disabled)
                                imageUrl = type.GetIcon(DirectoryObjectIconType.Disabled);
                            else
                                imageUrl = type.GetIcon(DirectoryObjectIconType.Large);
                            imageBusyUrl = type.GetIcon(DirectoryObjectIconType.Busy);
                        }
                    }
                    else
                    {
                        // A favorite without a search result becomes a leaf with null object info,
                        // and UnavailableObjectIcon serves as both of its images.
                        containerInfo = new FavoriteObjectExtraInfo(null);
                        imageUrl = unavailableObjectIcon;
                        imageBusyUrl = unavailableObjectIcon;
                    }

                    // The favorite's Name fills both string slots of the node.
                    nodeInfos.Add(new TreeViewNodeInfo(favoriteObject.Name,
                        imageUrl, imageBusyUrl, false, favoriteObject.Name, containerInfo));
                }
            }

            return nodeInfos;
        }

        /// <summary>
        /// A current user with no AdmObject gets an empty array, so the tree has no root at all.
        /// </summary>
        protected override ICollection<TreeViewNodeInfo> CreateRootNodes()
        {
            ExecutionContext context = ExecutionContext.Create(Context);
            if (context.CurrentUser.AdmObject == null)
                return new TreeViewNodeInfo[0];

            return CreateRootNodes(
                ExecutionContext.Create(Context).CurrentUser.AdmObject, ShowOnlyContainers,
                FavoriteContainerIcon, FavoriteContainerBusyIcon, UnavailableObjectIcon);
        }

        /// <summary>
        /// Only nodes with container extra info, the root included, can expand. Object nodes,
        /// available or not, are leaves.
        /// </summary>
        protected override bool CanNodeContainChildren(TreeViewNodeInfo nodeInfo)
        {
            if (nodeInfo == null)
                throw new ArgumentNullException("nodeInfo");

            return nodeInfo.ExtraInfo is FavoriteContainerExtraInfo;
        }

        /// <summary>
        /// Null or empty input throws. The JSON must carry the type ids written by
        /// SerializeNodeInfo so the right extra-info type is rebuilt.
        /// </summary>
        protected override TreeViewNodeInfo DeserializeNodeInfo(string serializedData)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serializedData, "serializedData");

            return JsonSerializer.Deserialize<TreeViewNodeInfo>(serializedData);
        }

        /// <summary>
        /// Creates the footer button that ManageFavorites, ManageFavoritesButtonCssClass and
        /// ShowManageFavoritesButton all use, and links a FormSubmitComponent to it.
        /// </summary>
        protected override void PopulateFooterPanel()
        {
            base.PopulateFooterPanel();

            this.manageFavoritesButton = new Button();
            this.manageFavoritesButton.ID = "MFBtn";
            this.manageFavoritesButton.Text = Resources.Strings.ManageFavorites;
            this.FooterPanel.Controls.Add(this.manageFavoritesButton);

            FormSubmitComponent submitComponent = new FormSubmitComponent();
            submitComponent.SubmitButton = this.manageFavoritesButton;
            this.FooterPanel.Controls.Add(submitComponent);
        }

        /// <summary>
        /// The shared serializer's resolver tags each object with a type id, which
        /// DeserializeNodeInfo needs to rebuild container or object extra info.
        /// </summary>
        protected override string SerializeNodeInfo(TreeViewNodeInfo nodeInfo)
        {
            if (nodeInfo == null)
                throw new ArgumentNullException("nodeInfo");

            return JsonSerializer.Serialize(nodeInfo);
        }

        /// <summary>
        /// Collects every favorite in the container and all its descendants, keyed by Id bytes,
        /// then searches the directory for those ids and copies each found object's Name onto the
        /// matching favorite. Favorites the search does not return keep their stored names.
        /// </summary>
        private static void LoadUpToDateValues(IAdmFavoriteObjectContainer container)
        {
            // ByteArrayComparer matches keys by content. With default reference equality, the
            // objectGuid arrays read back from the search would never find their entries.
            Dictionary<byte[], IAdmFavoriteObject> map =
                new Dictionary<byte[], IAdmFavoriteObject>(
                    ByteArrayComparer.Default);
            AddFavoriteObjectsToMap(container, map);

            DirectoryObjectInfoDalc dalc = new DirectoryObjectInfoDalc(
                ExecutionContext.Create(System.Web.HttpContext.Current));
            IList<DirectoryObjectInfo> infos = dalc.SearchObjects(
                map.Keys, new string[] { "objectGuid" }, null);
            foreach (DirectoryObjectInfo info in infos)
            {
                byte[] favoriteObjectId = (byte[])info.GetSingleValueProperty("objectGuid");
                if (favoriteObjectId != null)
                    map[favoriteObjectId].Name = info.Name;
            }
        }

        /// <summary>
        /// Walks depth-first: the container's own objects first, then each child container
        /// recursively. A repeated Id overwrites the earlier entry, so the last one visited wins.
        /// </summary>
        private static void AddFavoriteObjectsToMap(
            IAdmFavoriteObjectContainer container, Dictionary<byte[], IAdmFavoriteObject> map)
        {
            for (int i = 0; i < container.Objects.Count; i++)
            {
                IAdmFavoriteObject favoriteObject = container.Objects.GetItem(i);
                map[(byte[])favoriteObject.Id] = favoriteObject;
            }

            for (int i = 0; i < container.ChildContainers.Count; i++)
            {
                AddFavoriteObjectsToMap(
                    (IAdmFavoriteObjectContainer)container.ChildContainers.GetItem(i), map);
            }
        }
        
        #endregion

        /// <summary>
        /// Maps the four node-related types to short ids and back with ordinal, case-sensitive
        /// comparison, so "folder" would not match "Folder". Any other type or id resolves to null.
        /// </summary>
        private class FavoritesTypeResolver : JavaScriptTypeResolver
        {
            public override Type ResolveType(string id)
            {
                if (StringComparer.Ordinal.Equals(id, nodeInfoTypeId))
                    return typeof(TreeViewNodeInfo);
                else if (StringComparer.Ordinal.Equals(id, folderTypeId))
                    return typeof(FavoriteContainerExtraInfo);
                else if (StringComparer.Ordinal.Equals(id, objectTypeId))
                    return typeof(FavoriteObjectExtraInfo);
                else if (StringComparer.Ordinal.Equals(id, directoryObjectInfoTypeId))
                    return typeof(DirectoryObjectInfo);
                else
                    return null;
            }

            public override string ResolveTypeId(Type type)
            {
                if (type == typeof(TreeViewNodeInfo))
                    return nodeInfoTypeId;
                else if (type == typeof(FavoriteContainerExtraInfo))
                    return folderTypeId;
                else if (type == typeof(FavoriteObjectExtraInfo))
                    return objectTypeId;
                else if (type == typeof(DirectoryObjectInfo))
                    return directoryObjectInfoTypeId;
                else
                    return null;
            }

            /// <summary>
            /// These ids are written into the JSON sent to the client. Changing one breaks
            /// deserialization of node data serialized with the old id.
            /// </summary>
            private const string nodeInfoTypeId = "NodeInfo";
            private const string folderTypeId = "Folder";
            private const string objectTypeId = "Object";
            private const string directoryObjectInfoTypeId = "directoryObject";
        }

        /// <summary>
        /// Converts container extra info to and from a dictionary with one ContainerPath entry. A
        /// missing entry or an unexpected type throws InvalidOperationException.
        /// </summary>
        private class FavoriteContainerExtraInfoConverter : JavaScriptConverter
        {
            public override IEnumerable<Type> SupportedTypes
            {
                get
                {
                    return supportedTypes;
                }
            }

            public override object Deserialize(
                IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                if (dictionary == null)
                    throw new ArgumentNullException("dictionary");
                if (type == null)
                    throw new ArgumentNullException("type");
                if (serializer == null)
                    throw new ArgumentNullException("serializer");

                if (type != typeof(FavoriteContainerExtraInfo))
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorTypeNotSupportedTemplate, type.FullName);
                    throw new InvalidOperationException(message);
                }

                object containerPath;
                if (!dictionary.TryGetValue(fieldFolderPath, out containerPath))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorObjectNotDeserializedRequiredTemplate,
                                fieldFolderPath));
                }

                // The JSON array arrives as a generic list and is converted here into the string[]
                // path.
                return new FavoriteContainerExtraInfo(
                    serializer.ConvertToType<string[]>(containerPath));
            }

            public override IDictionary<string, object> Serialize(
                object obj, JavaScriptSerializer serializer)
            {
                if (obj == null)
                    throw new ArgumentNullException("obj");
                if (serializer == null)
                    throw new ArgumentNullException("serializer");

                FavoriteContainerExtraInfo info =
                    obj as FavoriteContainerExtraInfo;
                if (info == null)
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorTypeNotSupportedTemplate, obj.GetType().FullName);
                    throw new InvalidOperationException(message);
                }

                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add(fieldFolderPath, info.ContainerPath);

                return dictionary;
            }

            private const string fieldFolderPath = "ContainerPath";

            private static readonly Type[] supportedTypes =
                new Type[] { typeof(FavoriteContainerExtraInfo) };
        }

        /// <summary>
        /// Converts object extra info to and from a dictionary with one ObjectInfo entry, whose
        /// value goes through the serializer's DirectoryObjectInfo handling. A missing entry or an
        /// unexpected type throws InvalidOperationException.
        /// </summary>
        private class FavoriteObjectExtraInfoConverter : JavaScriptConverter
        {
            public override IEnumerable<Type> SupportedTypes
            {
                get
                {
                    return supportedTypes;
                }
            }

            public override object Deserialize(
                IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                if (dictionary == null)
                    throw new ArgumentNullException("dictionary");
                if (type == null)
                    throw new ArgumentNullException("type");
                if (serializer == null)
                    throw new ArgumentNullException("serializer");

                if (type != typeof(FavoriteObjectExtraInfo))
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorTypeNotSupportedTemplate, type.FullName);
                    throw new InvalidOperationException(message);
                }

                object objectInfo;
                if (!dictionary.TryGetValue(fieldObjectInfo, out objectInfo))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorObjectNotDeserializedRequiredTemplate,
                                fieldObjectInfo));
                }

                return new FavoriteObjectExtraInfo(
                    serializer.ConvertToType<DirectoryObjectInfo>(objectInfo));
            }

            public override IDictionary<string, object> Serialize(
                object obj, JavaScriptSerializer serializer)
            {
                if (obj == null)
                    throw new ArgumentNullException("obj");
                if (serializer == null)
                    throw new ArgumentNullException("serializer");

                FavoriteObjectExtraInfo info =
                    obj as FavoriteObjectExtraInfo;
                if (info == null)
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorTypeNotSupportedTemplate, obj.GetType().FullName);
                    throw new InvalidOperationException(message);
                }

                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                // ObjectInfo is null for unavailable favorites and is stored as such.
                dictionary.Add(fieldObjectInfo, info.ObjectInfo);

                return dictionary;
            }

            private const string fieldObjectInfo = "ObjectInfo";

            private static readonly Type[] supportedTypes =
                new Type[] { typeof(FavoriteObjectExtraInfo) };
        }

        /// <summary>
        /// Shared across all instances; read it only through JsonSerializer, which initializes it.
        /// </summary>
        private static JavaScriptSerializer jsonSerializer = null;
        /// <summary>
        /// Null until PopulateFooterPanel runs, which is why each member that uses it calls
        /// EnsureChildControls first.
        /// </summary>
        private Button manageFavoritesButton;
    }

}
