using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
namespace Daldalio.Adaxes.Web.ManageDirectory
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;

    /// <summary>
    /// Defines class operating moving rules.
    /// </summary>
    internal class MoveObjectRootBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MoveObjectRootBuilder"/> class using
        /// moving object path and context to work.
        /// </summary>
        /// <param name="movingObjectPath">Moving object path.</param>
        /// <param name="context">Context object.</param>
        public MoveObjectRootBuilder(AdsPath movingObjectPath, IHttpContext context)
        {
            this.movingObjectPath = movingObjectPath;

            // A domain can only be taken from a DN-style path; for other path forms
            // movingObjectsDomain stays null, which lets objects move to every domain.
            if (this.movingObjectPath != null &&
                this.movingObjectPath.PathType == AdsPathType.DN)
            {
                DN dn = new DN(movingObjectPath.DN);
                movingObjectsDomain = Transform.ExtractDomainNameFromDN(dn);
            }

            this.context = context;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MoveObjectRootBuilder"/> class using
        /// moving object domain and context to work.
        /// </summary>
        /// <param name="movingObjectsDomain">The moving object's domain.</param>
        /// <param name="context">Context object.</param>
        public MoveObjectRootBuilder(string movingObjectsDomain, IHttpContext context)
        {
            this.movingObjectsDomain = movingObjectsDomain;
            this.context = context;
        }

        /// <summary>
        /// Gets the moving object's path.
        /// </summary>
        public AdsPath MovingObjectPath
        {
            get { return movingObjectPath; }
        }
        
        /// <summary>
        /// Gets the moving object's domain.
        /// </summary>
        public string MovingObjectsDomain
        {
            get { return movingObjectsDomain; }
        }

        /// <summary>
        /// Factory method. Creates an instance of <see cref="MoveObjectRootBuilder"/> class correspondingly
        /// to the moving info that is passed as a parameter.
        /// </summary>
        /// <param name="movingObjectPath">Moving object path.</param>
        /// <param name="movingObjectsDomain">The moving object's domain.</param>
        /// <param name="context">Context object.</param>
        /// <returns>Created <see cref="MoveObjectRootBuilder"/> instance.</returns>
        public static MoveObjectRootBuilder Create(AdsPath movingObjectPath, string movingObjectsDomain, IHttpContext context)
        {
            // A path takes priority; the domain argument is ignored whenever a path is given.
            if (movingObjectPath != null)
            {
                return new MoveObjectRootBuilder(movingObjectPath, context);
            }

            return new MoveObjectRootBuilder(movingObjectsDomain, context);
        }

        /// <summary>
        /// Gets default initially selected root container path.
        /// </summary>
        /// <returns>Tree view root path.</returns>
        public string GetDefaultRootContainerPath()
        {
            if (!string.IsNullOrEmpty(MovingObjectsDomain))
            {
                ManagedDomainCache domainCache = new ManagedDomainCache(context);

                try
                {
                    ManagedDomain domain = domainCache.GetDomain(MovingObjectsDomain);

                    // An unknown domain is skipped and yields no default root rather than an
                    // error.
                    return new AdsPath(domain.Name, domain.DefaultNamingContext).ToString();
                }
                catch (InvalidDomainException)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// "Objects can be moved only to the business unit container" checker.
        /// </summary>
        /// <returns>Do we allow only business units.</returns>
        public bool IsBusinessUnitContainerOnlyAllowedRoot()
        {
            // An empty domain name, unlike null, means moves are limited to business unit
            // containers.
            return MovingObjectsDomain != null && MovingObjectsDomain.Length == 0;
        }

        /// <summary>
        /// Gets the list of tree view roots that are acceptable for target object moving.
        /// </summary>
        /// <returns>A list of AdmDomains.</returns>
        public IList<ManagedDomain> GetAllowedManagedDomains()
        {
            ManagedDomainCache domainsCache = new ManagedDomainCache(context);

            // Null domain allows all managed domains; empty allows none, since only business units
            // apply.
            if (MovingObjectsDomain == null)
            {
                return domainsCache.GetDomains(true);
            }
            else if (MovingObjectsDomain.Length == 0)
            {
                return new ManagedDomain[0];
            }
            else
            {
                bool allDomainsAreAllowed = true;

                if (MovingObjectPath != null)
                {
                    // Check whether the object has child objects.
                    const string fmt = "(objectClass=*)";
                    // A single-result one-level search with no attributes ("1.1") checks only
                    // whether any child exists.
                    try
                    {
                        Interop.Adsi.IAdmTop topDirectoryObject =
                            AdmObjectFactory.GetObject<Interop.Adsi.IAdmTop>(MovingObjectPath, context, default(Interop.Adsi.ADS_AUTHENTICATION_ENUM));
                        DirectoryObjectSearcher searcher = new DirectoryObjectSearcher(topDirectoryObject);
                        searcher.SearchFilter = fmt;
                        searcher.SearchScope = Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
                        searcher.SetPropertiesToLoad(new string[] { "1.1" });
                        searcher.PagingInfo = new AdmSearchPagingInfo(1, 1);

                        var foundObjects = searcher.ExecuteSearch();
                        if (foundObjects.Count != 0)
                        {
                            // An object with children may only be moved inside its own domain.
                            allDomainsAreAllowed = false;
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                }

                if (!allDomainsAreAllowed)
                {
                    return new ManagedDomain[] { domainsCache.GetDomain(MovingObjectsDomain) };
                }

                // The object has no children, so it can be moved within the same forest.
                var allDomains = domainsCache.GetDomainsFromTheSameForest(MovingObjectsDomain);

                List<ManagedDomain> result = new List<ManagedDomain>(allDomains.Count);
                foreach (ManagedDomain domain in allDomains)
                {
                    // Skip domains that are not running and mixed mode domains
                    // other than the domain that the object is moved from.
                    if (domain.Status != Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
                    {
                        continue;
                    }

                    // Mixed mode domains are allowed only when they are the source domain.
                    if (domain.Mode ==
                        Interop.Adsi.PersistentObjects.ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED &&
                        !StringComparer.OrdinalIgnoreCase.Equals(MovingObjectsDomain, domain.Name))
                    {
                        continue;
                    }

                    result.Add(domain);
                }

                return result;
            }
        }

        /// <summary>
        /// Initializes the <see cref="ISelectDirectoryContainerControl"/> select control of given page.
        /// </summary>
        /// <param name="control">Select control to init.</param>
        /// <param name="firstInit">Is this page visited first time.</param>
        public void InitSelectContainerControl(ISelectDirectoryContainerControl control, bool firstInit)
        {
            List<string> treeSearchRoots = new List<string>();
            List<string> listSearchRoots = new List<string>();

            // When neither path nor domain is known, the control keeps its own default search
            // roots.
            if (movingObjectPath != null || movingObjectsDomain != null)
            {
                if (IsBusinessUnitContainerOnlyAllowedRoot())
                {
                    Interop.Adsi.PersistentObjects.IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
                    string path =
                        service.Backend.GetConfigurationContainerPath("BusinessUnits");

                    treeSearchRoots.Add(path);
                    listSearchRoots.Add(path);
                }
                else
                {
                    var domains = GetAllowedManagedDomains();

                    foreach (ManagedDomain domain in domains)
                    {
                        AdsPath domainPath = new AdsPath(domain.Name, domain.DefaultNamingContext);

                        // Domains whose default context cannot be bound are listed in the list
                        // view but left out of the tree view.
                        if (domain.IsDefaultContextBindable)
                        {
                            treeSearchRoots.Add(domainPath.ToString());
                        }

                        listSearchRoots.Add(domainPath.ToString());
                    }
                }

                control.TreeViewCustomSearchRootPaths = treeSearchRoots.ToArray();
                control.ListViewCustomSearchRootPaths = listSearchRoots.ToArray();
            }

            // The default container is only set on the first visit so a postback does not reset
            // the user's selection.
            if (firstInit)
            {
                control.SearchBaseObjectPath = GetDefaultRootContainerPath();
            }
        }
        
        /// <summary>
        /// The object (can be null) that identifies the path of the object being moved.
        /// </summary>
        private AdsPath movingObjectPath;

        /// <summary>
        /// The name of the domain to which the target object belongs.
        /// </summary>
        private string movingObjectsDomain;

        /// <summary>
        /// Context object.
        /// </summary>
        private IHttpContext context;
    }
}
