/*
 * Searches each requested root scope for objects whose name contains the requested text, then
 * builds a tree from the root down to every match. Containers between the root and a match start
 * as placeholder nodes and are filled by a second lookup by DN. Nodes that still have no object
 * are then pruned, and children are sorted by display name. Start runs the per-root loads at most
 * five at a time, and GetNextResult hands finished trees back strictly in the order of the roots.
 * Each JobItem stores its result under its own monitor and pulses any waiting reader, and Dispose
 * cancels the loads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Api.Tree;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search;

[ServiceRegistration]
public sealed class BuildDirectoryTreeJob : IDisposable
{
    /// <summary>
    /// Searches and builds the tree for one root scope; Load writes its result once, and
    /// TryGetResult may read it from another thread.
    /// </summary>
    private sealed class JobItem
    {
        /// <summary>
        /// A wrapper, so that a finished load with a null node (no matches) differs from a load
        /// that has not finished yet (jobResult still null).
        /// </summary>
        private sealed class JobItemResult
        {
            public DirectoryTreeNodeDto Node { get; set; }
        }

        private readonly ChildObjectsScopeDto root;
        private readonly string objectName;
        private readonly BuildDirectoryTreeContext context;
        
        private JobItemResult jobResult;
        private IDirectorySearchSession session;
        
        public JobItem(ChildObjectsScopeDto root, string objectName, IDirectorySearchSession session, BuildDirectoryTreeContext context)
        {
            this.root = root;
            this.objectName = objectName;
            this.session = session;
            this.context = context;
        }

        /// <summary>
        /// Returns true with a possibly null node once Load has stored a result; otherwise it waits
        /// at most waitInterval ms for Load's PulseAll and checks again, so a zero interval makes
        /// this a non-blocking check.
        /// </summary>
        public bool TryGetResult(int waitInterval, out DirectoryTreeNodeDto result)
        {
            lock (this)
            {
                if (jobResult == null)
                {
                    // Monitor.Wait releases the lock while waiting, which lets Load enter and
                    // store the result.
                    if (waitInterval != 0)
                        Monitor.Wait(this, waitInterval);
                    
                    if (jobResult == null)
                    {
                        result = null;
                        return false;
                    }
                }

                result = jobResult.Node;
                return true;
            }
        }

        /// <summary>
        /// Any exception from GetResult, including cancellation, becomes a node with a null
        /// DirectoryObject, so a reader waiting on this item still receives a result.
        /// </summary>
        public async Task Load(CancellationToken cancellationToken)
        {
            DirectoryTreeNodeDto result;
            try
            {
                result = await GetResult(cancellationToken);
            }
            catch (Exception)
            {
                result = new DirectoryTreeNodeDto
                {
                    DirectoryObject = null
                };
            }
            
            lock (this)
            {
                jobResult = new JobItemResult()
                {
                    Node = result
                };
                Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// Returns null when there is no root or name, or when nothing matches (apart from the
        /// domain case below).
        /// </summary>
        private async Task<DirectoryTreeNodeDto> GetResult(CancellationToken cancellationToken)
        {
            if (root == null)
                return null;
            
            if (string.IsNullOrEmpty(objectName))
                return null;

            var rootNode = new DirectoryTreeNodeDto();

            DN rootDN;
            
            // A DN key gives the root DN without a lookup; any other key fetches the root object,
            // which is also reused as the root node's object.
            var rootDnKey = root.BaseObject as DNDirectoryObjectKey;
            if (rootDnKey != null)
            {
                rootDN = rootDnKey.GetDN();
            }
            else
            {
                var rootObject = await context.ObjectProvider.GetObjectFast(root.BaseObject).ToDtoAsync(GetCreateObjectDtoParams());
                rootDN = new DN(rootObject.DN);
                rootNode.DirectoryObject = rootObject;
            }

            var criteria = new Adaxes.Directory.Criteria.Criteria(new SimpleCriteriaItem
            {
                Property = "name",
                Operator = "contains",
                Values = { objectName },
            }, "*");

            var foundObjects = await FindDirectoryObjects(root, criteria);
            
            cancellationToken.ThrowIfCancellationRequested();

            // When nothing matched and the root's leaf RDN type is "dc", the domain object is
            // looked up by its own DN. It is returned alone, without children, if its display name
            // contains the text.
            if (foundObjects.Length == 0)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(rootDN.Leaf.Type, "dc"))
                {
                    foundObjects = await FindDirectoryObjects(root, Adaxes.Directory.Criteria.Criteria.CreateForDNs(new[] { rootDN.ToString() }, "domainDns"));
                    if (foundObjects.Length > 0)
                    {
                        var domainRoot = foundObjects[0];
                        // Special case - optimization for speed search of domain instead of "contains"
                        if (domainRoot.DisplayName.Contains(objectName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return new DirectoryTreeNodeDto()
                            {
                                DirectoryObject = domainRoot
                            };
                        }
                    }
                }
                return null;
            }
            
            // The root is keyed first, so the upward walk in AddObjectsToNodeMap attaches chains
            // to it.
            var nodeMap = new Dictionary<DN, DirectoryTreeNodeDto>();
            nodeMap.Add(rootDN, rootNode);
            
            AddObjectsToNodeMap(nodeMap, foundObjects, rootDN);
            await FetchMissingObjects(nodeMap);
            
            rootNode.DirectoryObject ??= new DirectoryObjectDto(Guid.Empty, rootDN.ToString(), "top", DirectoryObjectTypeCode.General)
            {
                DisplayName = context.DisplayNameUtils.ToDisplayString(rootDN, false),
            };

            if (session != null && session.IsNotSuitableParent(rootDN))
                rootNode.DirectoryObject.Properties["admweb-virtualNotSuitable"] = new object[] { true };
            
            PrepareChildNodes(rootNode);
            return rootNode;
        }

        /// <summary>
        /// The given criteria are ANDed with the searcher's own criteria, so filtering that comes
        /// from the scope still applies; all results are read before the iterator is disposed.
        /// </summary>
        private async Task<DirectoryObjectDto[]> FindDirectoryObjects(ChildObjectsScopeDto scope, Adaxes.Directory.Criteria.Criteria criteria)
        {
            var searcher = context.SearcherFactory.CreateSearcher(scope, GetCreateObjectDtoParams(), null, CreateSearcherOptions.SkipSortingDesiredObjects);
            searcher.Criteria = criteria.MergeWith(searcher.Criteria, LogicalOperator.And);

            using (var iter = searcher.Execute())
                return await iter.GetAllAsync();
        }

        /// <summary>
        /// Example with root OU=A,DC=x (2 RDNs) and a match CN=u,OU=B,OU=A,DC=x: a node is made for
        /// u, then a placeholder for OU=B,OU=A,DC=x holding u, then OU=A,DC=x is found in the map
        /// and the chain is added to the root. A match that already exists as a placeholder only
        /// gets its object, and keeps its children.
        /// </summary>
        private static void AddObjectsToNodeMap(Dictionary<DN, DirectoryTreeNodeDto> nodeMap, DirectoryObjectDto[] foundObjects, DN rootDN)
        {
            foreach (var foundObject in foundObjects)
            {
                var dn = new DN(foundObject.DN);
                
                if (nodeMap.TryGetValue(dn, out var node))
                {
                    if (node.DirectoryObject == null)
                        node.DirectoryObject = foundObject;
                    
                    continue;
                }

                node = new DirectoryTreeNodeDto()
                {
                    DirectoryObject = foundObject,
                };

                nodeMap.Add(dn, node);

                var parentDN = dn.Parent;
                
                // The walk continues while the parent is at least as deep as the root; for DNs
                // under the root, the parent at root depth is the root itself, which is already in
                // the map.
                while (parentDN.Rdns.Count >= rootDN.Rdns.Count) // Not shorter than root.
                {
                    if (nodeMap.TryGetValue(parentDN, out var parent))
                    {
                        parent.Children.Add(node);
                        break;
                    }
                    
                    parent = new DirectoryTreeNodeDto();
                    parent.Children.Add(node);
                    
                    nodeMap.Add(parentDN, parent);

                    parentDN = parentDN.Parent;
                    node = parent;
                }
            }
        }

        /// <summary>
        /// Collects every placeholder (and the root, if it has no object), finds them in one
        /// subtree search under the root's base, and fills them. DNs the search does not return
        /// stay empty, and PrepareChildNodes later drops them together with their subtrees.
        /// </summary>
        private async Task FetchMissingObjects(Dictionary<DN, DirectoryTreeNodeDto> nodeMap)
        {
            var missingDns = new List<string>();
            foreach (var pair in nodeMap)
            {
                if (pair.Value.DirectoryObject == null)
                    missingDns.Add(pair.Key.ToString());
            }

            if (missingDns.Count == 0)
                return;

            var criteria = Adaxes.Directory.Criteria.Criteria.CreateForDNs(missingDns, "*");

            var scope = new ChildObjectsScopeDto()
            {
                BaseObject = root.BaseObject,
                Depth = ChildObjectsScopeDepth.Subtree,
            };

            var foundObjects = await FindDirectoryObjects(scope, criteria);
            
            foreach (var foundObject in foundObjects)
            {
                var dn = new DN(foundObject.DN);
                if (nodeMap.TryGetValue(dn, out var node))
                {
                    node.DirectoryObject = foundObject;
                    if (session != null && session.IsNotSuitableParent(dn))
                        node.DirectoryObject.Properties["admweb-virtualNotSuitable"] = new object[] { true };
                }
            }
        }

        /// <summary>
        /// Iterates backwards so RemoveAt does not shift children not yet visited. Sorting runs
        /// after pruning, so every DirectoryObject compared is non-null.
        /// </summary>
        private static void PrepareChildNodes(DirectoryTreeNodeDto node)
        {
            for (var i = node.Children.Count - 1; i >= 0; i--)
            {
                var child = node.Children[i];
                if (child.DirectoryObject == null)
                    node.Children.RemoveAt(i);
                else
                    PrepareChildNodes(child);
            }
            
            node.Children.Sort((DirectoryTreeNodeDto x, DirectoryTreeNodeDto y) =>
                StringComparer.InvariantCulture.Compare(x.DirectoryObject.DisplayName, y.DirectoryObject.DisplayName));
        }

        private CreateDirectoryObjectDtoParameters GetCreateObjectDtoParams() =>
            context.CreateDirectoryObjectParamsFactory(null, false);
    }
    
    /// <summary>
    /// One JobItem per root, in request.Roots order, which is the order GetNextResult returns
    /// results in; the session is looked up once and shared, or stays null without a SessionId.
    /// </summary>
    public BuildDirectoryTreeJob(CreateDirectoryTreeRequest request, BuildDirectoryTreeContext context)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));
        ExceptionHelper.ThrowIfNull(context, nameof(context));
        
        cts = new CancellationTokenSource();

        IDirectorySearchSession session = null;
        if (request.SessionId.HasValue)
            session = context.SessionManager.GetSession(request.SessionId.Value);

        items = new List<JobItem>(request.Roots.Length);
        foreach (var root in request.Roots)
            items.Add(new JobItem(root, request.ObjectName, session, context));
    }

    private const int concurrentLimit = 5;
    private const int waitResultIntervalMs = 200;

    private readonly List<JobItem> items;
    /// <summary>
    /// Index of the first root not yet returned; it only moves forward, under resultSyncRoot.
    /// </summary>
    private int activeItemIndex;
    
    /// <summary>
    /// Serializes GetNextResult callers so activeItemIndex is advanced by one caller at a time.
    /// </summary>
    private readonly object resultSyncRoot = new ();
    
    private CancellationTokenSource cts;

    /// <summary>
    /// Cancelling makes items still waiting for a slot return without loading; such items never
    /// store a result.
    /// </summary>
    public void Dispose()
    {
        cts.Cancel();
        cts.Dispose();
    }
    
    /// <summary>
    /// async void, so callers cannot await it: control returns at the first await while the loads
    /// continue. The finally releases the slot even if Load throws, and the semaphore is disposed
    /// only after all items have ended.
    /// </summary>
    public async void Start()
    {
        var cancellationToken = cts.Token;
        
        using var semaphore = new SemaphoreSlim(concurrentLimit);
        await Task.WhenAll(items.Select(async item => {
            if (cancellationToken.IsCancellationRequested) return;
            try
            {
                await semaphore.WaitAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            if (cancellationToken.IsCancellationRequested) return;
            try
            {
                await item.Load(cancellationToken);
            }
            finally
            {
                semaphore.Release();
            }            
        }));
    }

    /// <summary>
    /// Example with three roots, where 0 and 1 are done and 2 is not: the first call returns [n0,
    /// n1], waiting only on root 0. Later calls return [] after waiting 200 ms while root 2 runs,
    /// then [n2], then null.
    /// </summary>
    public DirectoryTreeNodeDto[] GetNextResult()
    {
        lock (resultSyncRoot)
        {
            List<DirectoryTreeNodeDto> result = null;
            
            var waitInterval = waitResultIntervalMs;
            while (activeItemIndex < items.Count)
            {
                var item = items[activeItemIndex];
                if (!item.TryGetResult(waitInterval, out var node))
                    break;
                
                waitInterval = 0; // First iteration waits, others don't.
                
                // Sized for the roots still to be returned.
                result ??= new List<DirectoryTreeNodeDto>(items.Count - activeItemIndex);
                result.Add(node);
                ++activeItemIndex;
            }

            // Null means every root has been returned; an empty array means the next root is not
            // ready yet.
            if (result != null)
                return result.ToArray();
            if (activeItemIndex < items.Count)
                return [];
            return null;                    
        }
    }
}
