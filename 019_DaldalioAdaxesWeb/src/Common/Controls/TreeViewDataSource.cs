/*
 * Provides the base for tree view data sources that return TreeViewNodeInfo nodes, plus a settings
 * object describing which domains to show. Derived classes fetch root and child nodes. The base
 * builds nodes from plain values or from directory object info and flags nodes that must not post
 * back. It also keeps the set of extra-info strings for such nodes, which SaveState and
 * RestoreState carry through a serialized string that callers store between requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public sealed class BrowseDirectoryDisplayDomainsSettings
    {
        bool displayUnderActiveDirectoryNode;
        bool displayNonOperationalDomains;
        string[] domainsToDisplay;
        bool displayOnlyBindableDomains;

        public BrowseDirectoryDisplayDomainsSettings()
        {
        }

        /// <summary>
        /// This constructor does not set DisplayOnlyBindableDomains, so it stays false unless the
        /// property is assigned.
        /// </summary>
        public BrowseDirectoryDisplayDomainsSettings(bool displayUnderActiveDirectoryNode,
            bool displayNonOperationalDomains,
            string[] domainsToDisplay)
        {
            this.displayUnderActiveDirectoryNode = displayUnderActiveDirectoryNode;
            this.displayNonOperationalDomains = displayNonOperationalDomains;
            this.domainsToDisplay = domainsToDisplay;
        }

        public bool DisplayUnderActiveDirectoryNode
        {
            get { return displayUnderActiveDirectoryNode;}
            set { displayUnderActiveDirectoryNode = value;}
        }

        public bool DisplayNonOperationalDomains
        {
            get { return displayNonOperationalDomains; }
            set { displayNonOperationalDomains = value; }
        }

        public string[] DomainsToDisplay
        {
            get { return domainsToDisplay; }
            set { domainsToDisplay = value; }
        }

        public bool DisplayOnlyBindableDomains
        {
            get { return displayOnlyBindableDomains;}
            set { displayOnlyBindableDomains = value;}
        }
    }

    public abstract class TreeViewDataSource
    {
        /// <summary>
        /// RestoreState looks the set up under this exact string. Changing it makes previously
        /// saved state strings lose the set.
        /// </summary>
        private const string cannotInitatePostbackNodesKey = "CannotInitatePostBackNodes";

        IHttpContext context;
        HashSet<string> cannotInitiatePostBackNodesExtraInfo;

        /// <summary>
        /// description is read by CreateNode for node tooltips.
        /// </summary>
        internal static readonly string[] PropertiesToFetch = new string[]
        {
            "objectClass",
            "description",
            "userAccountControl",
            "adm-Enabled",
            "accountExpires"
        };

        protected TreeViewDataSource(IHttpContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            this.context = context;
        }

        /// <summary>
        /// The set is created on first access and fixes its comparer then. Internal checks read the
        /// field directly, so they never create it.
        /// </summary>
        public HashSet<string> CannotInitiatePostBackNodesExtraInfo
        {
            get
            {
                if (cannotInitiatePostBackNodesExtraInfo == null)
                {
                    cannotInitiatePostBackNodesExtraInfo = new HashSet<string>(
                        ExtraInfoComparer);
                }
                return cannotInitiatePostBackNodesExtraInfo;
            }
        }

        public abstract string CallbackRequestHandlerKey
        {
            get;
        }

        protected IHttpContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// The default is case-insensitive ordinal, so extra-info values differing only in case
        /// count as the same node.
        /// </summary>
        protected virtual IEqualityComparer<string> ExtraInfoComparer
        {
            get { return StringComparer.OrdinalIgnoreCase; }
        }

        /// <summary>
        /// The virtual overload gathers the entries, so derived classes can add their own before
        /// serialization.
        /// </summary>
        public string SaveState()
        {
            Dictionary<string, object> state = new Dictionary<string, object>();
            SaveState(state);
            return JavaScriptUtils.Serialize(state);
        }

        public void RestoreState(string state)
        {
            // A null or empty string leaves the current set untouched. A state that lacks the key
            // instead resets it to null.
            if (String.IsNullOrEmpty(state))
                return;

            Dictionary<string, object> typedState = JavaScriptUtils.Deserialize
                <Dictionary<string, object>>(state);
            RestoreState(typedState);
        }

        public abstract IList<TreeViewNodeInfo> FetchRootNodes(string selectedNodeExtraInfo);

        public abstract IList<TreeViewNodeInfo> FetchChildNodes(string parentNodeExtraInfo);

        protected static TreeViewNodeInfo CreateErrorNode(string message, string description)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(message, "message");

            // This node does not go through CreateNode, so its post-back flag is not set here.
            TreeViewNodeInfo node = new TreeViewNodeInfo(message,
                "error.small.png");
            node.ToolTip = description;

            return node;
        }

        protected IAdmTop BindToDirectoryObject(string objectPath)
        {
            return AdmObjectFactory.GetObject<IAdmTop>(
                objectPath, Context, 0);
        }

        protected TreeViewNodeInfo CreateNode(string text, string icon,
            string iconBusy, string toolTip, string extraInfo)
        {
            TreeViewNodeInfo node = new TreeViewNodeInfo(text, icon);
            node.IconBusy = iconBusy;
            node.ToolTip = toolTip;
            node.ExtraInfo = extraInfo;

            // The flag is decided once, at creation. Adding extra info to the set later does not
            // change nodes already built.
            if (!CanNodeInitiatePostBack(node))
            {
                node.Flags |= TreeViewNodeFlags.CannotInitiatePostBack;
            }

            return node;
        }

        protected TreeViewNodeInfo CreateNode(DirectoryObjectInfo directoryObjectInfo)
        {
            if (directoryObjectInfo == null)
                throw new ArgumentNullException("directoryObjectInfo");

            string text = HtmlUtils.EnsureStringIsNotOnlySpaces(directoryObjectInfo.Name);
            string icon = directoryObjectInfo.Icons.Small;
            string iconBusy = directoryObjectInfo.Icons.Busy;

            string toolTip = null;
            if (directoryObjectInfo.Contains("description"))
            {
                toolTip = directoryObjectInfo.GetPropertyValue<string>(
                    "description");
            }

            string extraInfo = null;
            // Without a path the extra info is null, so CanNodeInitiatePostBack returns false and
            // the node is flagged CannotInitiatePostBack.
            if (directoryObjectInfo.Path != null)
            {
                extraInfo = directoryObjectInfo.Path.ToString();
            }

            return CreateNode(text, icon, iconBusy, toolTip, extraInfo);
        }

        /// <summary>
        /// Returns false for empty extra info or extra info found in the set, and true otherwise.
        /// </summary>
        protected virtual bool CanNodeInitiatePostBack(TreeViewNodeInfo nodeInfo)
        {
            if (nodeInfo == null)
                throw new ArgumentNullException("nodeInfo");

            if (String.IsNullOrEmpty(nodeInfo.ExtraInfo))
                return false;

            if (cannotInitiatePostBackNodesExtraInfo != null &&
                cannotInitiatePostBackNodesExtraInfo.Contains(nodeInfo.ExtraInfo))
            {
                return false;
            }

            return true;
        }

        protected virtual void SaveState(IDictionary<string, object> state)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            // Nothing is written when the set is null or empty, so the key is absent and a later
            // restore resets the set. For example, the set {"a","b"} is stored under the key as
            // the array ["a","b"].
            if (cannotInitiatePostBackNodesExtraInfo != null &&
                cannotInitiatePostBackNodesExtraInfo.Count > 0)
            {
                string[] values = new string[cannotInitiatePostBackNodesExtraInfo.Count];
                cannotInitiatePostBackNodesExtraInfo.CopyTo(values, 0);
                state.Add(cannotInitatePostbackNodesKey, values);
            }
        }

        protected virtual void RestoreState(Dictionary<string, object> state)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            if (state.ContainsKey(cannotInitatePostbackNodesKey))
            {
                // The cast expects the deserializer to return the saved array as an ArrayList; any
                // other shape throws InvalidCastException.
                ArrayList nodes = (ArrayList)state[cannotInitatePostbackNodesKey];

                foreach (string node in nodes)
                {
                    // Values are added through the property, so entries already in the set are
                    // kept and merged with the restored ones.
                    CannotInitiatePostBackNodesExtraInfo.Add(node);
                }
            }
            else
            {
                cannotInitiatePostBackNodesExtraInfo = null;
            }
        }
    }
}
