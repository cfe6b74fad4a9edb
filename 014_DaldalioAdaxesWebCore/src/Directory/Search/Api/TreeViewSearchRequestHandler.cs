/*
 * Answers a tree-view name search by finding directory objects whose name contains the requested
 * text and building, for each hit, the chain of ancestor nodes up to its domain or to the search
 * base, so the client receives trees rather than a flat list. Handle runs one size-limited search
 * and links each hit into shared nodes kept in a DN-keyed map. It then loads, in one more search,
 * every ancestor the first search did not return, and finally emits the root nodes. For
 * child-object scopes the base object anchors the tree; for other scopes the managed domains are
 * the roots, and nodes whose objects could not be loaded are pruned by copying. Every DN map and
 * set compares case-insensitively.
 */
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api
{
    using Criteria = Daldalio.Adaxes.Directory.Criteria.Criteria;
    /// <summary>
    /// Implements a MediatR request handler for the <see cref="TreeViewSearchRequest"/> request.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<TreeViewSearchRequest, TreeViewSearchResultItem[]>))]
    public class TreeViewSearchRequestHandler : IRequestHandler<TreeViewSearchRequest, TreeViewSearchResultItem[]>
    {
        private readonly IDirectorySearcherFactory searcherFactory;
        private readonly IDirectoryObjectKeyResolver directoryObjectKeyResolver;
        private readonly IManagedDomainsUtils managedDomainsUtils;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewSearchRequestHandler"/> class.
        /// </summary>
        public TreeViewSearchRequestHandler(
            IDirectorySearcherFactory searcherFactory,
            IDirectoryObjectKeyResolver directoryObjectKeyResolver,
            IManagedDomainsUtils managedDomainsUtils)
        {
            ExceptionHelper.ThrowIfNull(searcherFactory, "searcherFactory");
            ExceptionHelper.ThrowIfNull(directoryObjectKeyResolver, "directoryObjectKeyResolver");
            ExceptionHelper.ThrowIfNull(managedDomainsUtils, "managedDomainsUtils");

            this.searcherFactory = searcherFactory;
            this.directoryObjectKeyResolver = directoryObjectKeyResolver;
            this.managedDomainsUtils = managedDomainsUtils;
        }

        public async Task<TreeViewSearchResultItem[]> Handle(TreeViewSearchRequest request, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // These criteria filter only by name; SearchDirectoryObjects ANDs them with any
            // criteria the scope's searcher already carries.
            var criteria = CreateObjectNameCriteria(request.ObjectName);

            // Only this search passes request.SizeLimit; the parent load below uses the
            // parameter's default of 0.
            var directoryObjects = await this.SearchDirectoryObjects(request.Scope, criteria, request.SizeLimit);

            //Contains dns of directory objects that will be returned to the client-side
            var rootItems = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Contains dns and TreeViewSearchResultItem objects
            var searchResultMap = new Dictionary<string, TreeViewSearchResultItem>(StringComparer.OrdinalIgnoreCase);

            // Contains dns of directory objects that need to be loaded
            var needLoadItems = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Stays null for every scope except ChildObjectsScopeDto. Later code reads null as
            // "search across managed domains", both to end the ancestor walk and to decide whether
            // to prune.
            string baseObjectDn = null;

            // Iterate through the children directory objects if we search for child objects.
            // We need attach found objects to search base.
            if (request.Scope is ChildObjectsScopeDto childObjectsScope)
            {
                // The base gets a placeholder node with no object and is queued for loading, so
                // hits can be attached under it even though it is not a hit itself.
                baseObjectDn = childObjectsScope.BaseObject.ToString();
                needLoadItems.Add(baseObjectDn);
                searchResultMap.Add(baseObjectDn, new TreeViewSearchResultItem(null, null));
            }
            else
            {
                // For another search scope - iterate managed domains, because they are root directory objects
                var directoryObjectKeys = managedDomainsUtils
                    .GetDomains(DirectoryTypes.All, true)
                    .Select<Daldalio.Adaxes.Web.Core.Common.ManagedDomainInfo, DirectoryObjectKey>(domain => new GuidDirectoryObjectKey(domain.Guid))
                    .ToList();

                // Domains are resolved by GUID. Each becomes a root node, marked as a match when
                // its display name contains the search text ignoring case, so a matching domain is
                // returned even when nothing below it was found.
                var managedDomains = await directoryObjectKeyResolver.ResolveObjectKeysAsync(
                    directoryObjectKeys, new CreateDirectoryObjectDtoParameters(), false);

                foreach (var dto in managedDomains.Values)
                {
                    var isMatchFilter = dto.DisplayName.IndexOf(request.ObjectName, StringComparison.OrdinalIgnoreCase) != -1;
                    var item = new TreeViewSearchResultItem(dto, null, isMatchFilter);

                    // The key is rebuilt through DN so it has the same textual form as the DNs
                    // computed below for hits and their parents.
                    var managedDomainDN = new DN(dto.DN);
                    rootItems.Add(managedDomainDN.ToString());
                    searchResultMap.Add(managedDomainDN.ToString(), item);
                }
            }

            for (int i = 0; i < directoryObjects.Length; i++)
            {
                var directoryObject = directoryObjects[i];

                var dirObjDN = new DN(directoryObject.DN);
                var dirObjDNString = dirObjDN.ToString();

                // A hit may already own a node, either as a domain or as a placeholder made for an
                // earlier hit's ancestor. In that case the existing node is filled in and marked,
                // so links created earlier stay valid.
                if (searchResultMap.TryGetValue(dirObjDNString, out TreeViewSearchResultItem currentResultSetNode))
                {
                    currentResultSetNode.DirectoryObject = directoryObject;
                    currentResultSetNode.IsMatchFilter = true;
                }
                else
                {
                    var searchResultItem = new TreeViewSearchResultItem(directoryObject, null, true);
                    searchResultMap.Add(dirObjDNString, searchResultItem);
                }

                // parentDns gets the object's own DN first, then each parent in turn. The walk
                // stops at the first DN whose Leaf type is dc or that equals baseObjectDn, and
                // that DN is appended as the root. For an object directly under the base, the list
                // is [object DN, base DN]. If the object's own Leaf is dc, the list holds only its
                // DN and it becomes a root.
                var parentDns = new List<string>();
                var parentDn = dirObjDN;
                while (
                    !parentDn.Leaf.Type.Equals("dc", StringComparison.OrdinalIgnoreCase) &&
                    !parentDn.ToString().Equals(baseObjectDn, StringComparison.OrdinalIgnoreCase))
                {
                    parentDns.Add(parentDn.ToString());
                    parentDn = parentDn.Parent;
                }

                var domainDn = parentDn.ToString();
                parentDns.Add(domainDn);

                rootItems.Add(domainDn);

                TreeViewSearchResultItem nextParentResultNode = null;

                // Runs from the root down to the object, creating and queuing placeholders for
                // unseen ancestors and linking each node under the one above. The reference-based
                // Contains check keeps a shared ancestor from getting the same child twice when
                // several hits lie below it.
                for (int j = parentDns.Count - 1; j >= 0; j--)
                {
                    var parentDnString = parentDns[j];

                    if (!searchResultMap.TryGetValue(parentDnString, out TreeViewSearchResultItem parentResultNode))
                    {
                        needLoadItems.Add(parentDnString);
                        parentResultNode = new TreeViewSearchResultItem(null, null);
                        searchResultMap.Add(parentDnString, parentResultNode);
                    }

                    if (nextParentResultNode != null && !nextParentResultNode.Children.Contains(parentResultNode))
                    {
                        nextParentResultNode.Children.Add(parentResultNode);
                    }

                    nextParentResultNode = parentResultNode;
                }
            }

            // Load parent items if it needs
            if (needLoadItems.Count > 0)
            {
                // All missing ancestors are fetched in one search within the same scope. An
                // ancestor this search does not return keeps a null DirectoryObject.
                var loadParentItemCriteria = Criteria.CreateForDNs(needLoadItems, "*");
                var parentItems = await this.SearchDirectoryObjects(request.Scope, loadParentItemCriteria);

                foreach (var item in parentItems)
                {
                    if (searchResultMap.TryGetValue(item.DN, out TreeViewSearchResultItem resultNode))
                    {
                        resultNode.DirectoryObject = item;
                    }
                }

                // cleanup nodes with null directory objects only when we search objects in all domains.
                if (baseObjectDn == null)
                {
                    // Placeholders that stayed empty are dropped only across domains. Under a base
                    // object, the base placeholder has to remain so that its children can still be
                    // returned.
                    CleanupSearchResultMap(searchResultMap);
                }
            }

            // We found items with filter matches. Copy result items to the result list
            var result = new List<TreeViewSearchResultItem>();
            // A root is kept only if it matched or has children. A root without a loaded object,
            // such as an unloaded base, is replaced by its children, which become top-level items.
            foreach (var rootItem in rootItems)
            {
                if (searchResultMap.TryGetValue(rootItem, out TreeViewSearchResultItem resultNode))
                {
                    if (resultNode.IsMatchFilter || resultNode.Children.Count > 0)
                    {
                        if (resultNode.DirectoryObject == null)
                        {
                            result.AddRange(resultNode.Children);
                        }
                        else
                        {
                            result.Add(resultNode);
                        }
                    }
                }
            }

            return result.ToArray();
        }

        private async Task<DirectoryObjectDto[]> SearchDirectoryObjects(
            DirectorySearchScopeDto scope,
            Criteria criteria,
            int sizeLimit = 0)
        {
            var searcher = this.searcherFactory.CreateSearcher(scope, new CreateDirectoryObjectDtoParameters());
            // The scope's own criteria are combined with ours using AND.
            searcher.Criteria = searcher.Criteria == null ? criteria :
                searcher.Criteria.MergeWith(criteria, LogicalOperator.And);
            // Results are read in pages of 500; the caller's size limit, when nonzero, caps the
            // total.
            searcher.PageSize = 500;
            searcher.SizeLimit = sizeLimit;

            using (var iterator = searcher.Execute())
            {
                var directoryObjectsTask = iterator.GetAllAsync();
                // The await sits inside the using block, so the iterator is disposed only after
                // GetAllAsync completes. Returning the task without awaiting would end the using
                // block first.
                return await directoryObjectsTask;
            }
        }

        private static Criteria CreateObjectNameCriteria(string objectName)
        {
            return new Criteria(new SimpleCriteriaItem()
            {
                Property = "name",
                Operator = "contains",
                Values = { objectName }
            }, "*");
        }

        /// <summary>
        /// Removes items without directory object from the result map.
        /// </summary>
        /// <param name="items">Results.</param>
        private static void CleanupSearchResultMap(Dictionary<string, TreeViewSearchResultItem> items)
        {
            // Keys are copied first because the loop removes and replaces dictionary entries.
            foreach (var key in items.Keys.ToArray())
            {
                if (items.TryGetValue(key, out var resultItem))
                {
                    if (resultItem.DirectoryObject == null)
                    {
                        items.Remove(key);
                    }
                    else
                    {
                        // Each surviving entry is swapped for a pruned copy, so roots read from
                        // the map afterwards no longer list children whose objects are null.
                        items[key] = CleanupSearchResultItem(resultItem);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a node without an object, which drops that node and its whole subtree
        /// from the parent's copy. Otherwise it copies the node's object, match flag and pruned
        /// children, leaving the original nodes unchanged. Example: a domain, an unloaded OU below
        /// it, and a found user below that produce a domain copy with no children.
        /// </summary>
        private static TreeViewSearchResultItem CleanupSearchResultItem(TreeViewSearchResultItem searchResultItem)
        {
            if (searchResultItem.DirectoryObject == null)
            {
                return null;
            }

            var clonedChildren = new List<TreeViewSearchResultItem>(searchResultItem.Children.Count);
            foreach (var resultItem in searchResultItem.Children)
            {
                var clonedChild = CleanupSearchResultItem(resultItem);
                if (clonedChild != null)
                {
                    clonedChildren.Add(clonedChild);
                }
            }

            return new TreeViewSearchResultItem(searchResultItem.DirectoryObject, clonedChildren, searchResultItem.IsMatchFilter);
        }
    }
}
