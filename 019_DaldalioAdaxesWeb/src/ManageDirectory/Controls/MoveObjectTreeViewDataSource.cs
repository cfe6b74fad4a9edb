/*
 * Supplies nodes for a directory tree in which the user picks a destination container for objects
 * being moved. Child fetches are filtered to container object categories only. The moving object's
 * path or domain, set through the two public properties, survives callbacks through SaveState and
 * RestoreState. During root fetching it is passed to MoveObjectRootBuilder, which decides between
 * a single business-units root and a set of domain roots. When domain roots are built,
 * CanAddDomain filters them against a sorted list of allowed domains that exists only while
 * FetchDefaultRootNodes runs.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
    public class MoveObjectTreeViewDataSource : DirectoryTreeViewDataSource
    {
        /// <summary>
        /// Dictionary keys shared by SaveState and RestoreState; both must use the same names for
        /// the state to round-trip.
        /// </summary>
        private const string movingObjectPathKey = "MovingObjectPath";
        private const string movingObjectsDomainKey = "MovingObjectsDomain";
        
        private AdsPath movingObjectPath;
        private string movingObjectsDomain;
        /// <summary>
        /// Sorted with StringComparer.OrdinalIgnoreCase and non-null only inside
        /// FetchDefaultRootNodes. While it is null, CanAddDomain skips the membership check.
        /// </summary>
        private string[] allowedToMoveDomains;

        public MoveObjectTreeViewDataSource(IHttpContext context)
            : base(context)
        {
            // ORs one objectCategory clause per common container type, so leaf objects never
            // appear as child nodes.
            this.FetchChildNodesFilter = FilterBuilder.CombineWithOr("objectCategory", GlobalConstants.CommonContainerObjectTypes);
        }

        public override string CallbackRequestHandlerKey
        {
            get { return "MoveObjectTreeViewHandler"; }
        }

        /// <summary>
        /// With no selected node, the builder's default root container path is used, so the tree
        /// still opens expanded at a meaningful place.
        /// </summary>
        protected override IList<TreeViewNodeInfo> FetchDefaultRootNodes(string selectedNodeExtraInfo)
        {
            MoveObjectRootBuilder rootBuilder = MoveObjectRootBuilder.Create(this.movingObjectPath, this.movingObjectsDomain, Context);
            if (string.IsNullOrEmpty(selectedNodeExtraInfo))
            {
                selectedNodeExtraInfo = rootBuilder.GetDefaultRootContainerPath();
            }
            List<TreeViewNodeInfo> rootNodes = new List<TreeViewNodeInfo>();
            if (rootBuilder.IsBusinessUnitContainerOnlyAllowedRoot())
            {
                TreeViewNodeInfo buNode = CreateBusinessUnitsRootNode();
                rootNodes.Add(buNode);
            }
            else
            {
                // Assigned just before FetchDomainNodes so that CanAddDomain can filter domains
                // during that enumeration. It is reset to null afterwards so that later
                // CanAddDomain calls do not use a stale list.
                this.allowedToMoveDomains = GetAllowedToMoveDomains(rootBuilder);
                foreach (TreeViewNodeInfo domainRootNode in FetchDomainNodes())
                {
                    rootNodes.Add(domainRootNode);
                }
                this.allowedToMoveDomains = null;
            }
            ExpandSelectedNode(rootNodes, selectedNodeExtraInfo);
            return rootNodes;
        }

        /// <summary>
        /// Fields that are null are not written. The path is stored as its string form and rebuilt
        /// as an AdsPath in RestoreState.
        /// </summary>
        protected override void SaveState(IDictionary<string, object> state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            base.SaveState(state);
            if (this.movingObjectPath != null)
            {
                state.Add(movingObjectPathKey, movingObjectPath.ToString());
            }
            if (this.movingObjectsDomain != null)
            {
                state.Add(movingObjectsDomainKey, movingObjectsDomain);
            }
        }

        protected override void RestoreState(Dictionary<string, object> state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            
            base.RestoreState(state);
            // Writes the fields directly instead of using the property setters, so restoring the
            // path neither recomputes nor clears the separately restored domain.
            if (state.ContainsKey(movingObjectPathKey))
            {
                this.movingObjectPath = new AdsPath((string)state[movingObjectPathKey]);
            }
            if (state.ContainsKey(movingObjectsDomainKey))
            {
                this.movingObjectsDomain = (string)state[movingObjectsDomainKey];
            }
        }

        /// <summary>
        /// A domain is accepted only if it is operating, binds in the default context and, when an
        /// allowed list is active, appears in that list.
        /// </summary>
        protected override bool CanAddDomain(ManagedDomain domainInfo)
        {
            if (domainInfo == null)
            {
                throw new ArgumentNullException("domainInfo");
            }

            if (domainInfo.Status != Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
            {
                return false;
            }
            if (!domainInfo.IsDefaultContextBindable)
            {
                return false;
            }
            if (allowedToMoveDomains == null)
            {
                return true;
            }
            // BinarySearch needs the array sorted with the same comparer. GetAllowedToMoveDomains
            // sorts with OrdinalIgnoreCase, so "Sales.Example.com" matches an entry
            // "sales.example.com".
            return Array.BinarySearch(allowedToMoveDomains, domainInfo.Name, StringComparer.OrdinalIgnoreCase) >= 0;
        }

        public AdsPath MovingObjectPath
        {
            get { return movingObjectPath; }
            // A DN path also sets the domain, derived from that DN. A null or non-DN path clears
            // the domain.
            set 
            {
                movingObjectPath = value;
                if (movingObjectPath != null && movingObjectPath.PathType == AdsPathType.DN)
                {
                    DN dn = new DN(movingObjectPath.DN);
                    movingObjectsDomain = Transform.ExtractDomainNameFromDN(dn);
                }
                else
                {
                    movingObjectsDomain = null;
                }
            }
        }
        
        public string MovingObjectsDomain
        {
            get { return movingObjectsDomain; }
            // Setting the domain drops any path, so the path setter and this one leave the two
            // fields consistent with the value assigned last.
            set
            {
                movingObjectsDomain = value;
                movingObjectPath = null;
            }
        }

        /// <summary>
        /// Collects the names of the builder's allowed managed domains and sorts them
        /// case-insensitively, as CanAddDomain's binary search requires.
        /// </summary>
        private static string[] GetAllowedToMoveDomains(MoveObjectRootBuilder rootBuilder)
        {
            IList<ManagedDomain> domains = rootBuilder.GetAllowedManagedDomains();
            List<string> allowedDomains = new List<string>(domains.Count);
            foreach (ManagedDomain domain in domains)
            {
                allowedDomains.Add(domain.Name);
            }
            allowedDomains.Sort(StringComparer.OrdinalIgnoreCase);
            return allowedDomains.ToArray();
        }
    }
}
