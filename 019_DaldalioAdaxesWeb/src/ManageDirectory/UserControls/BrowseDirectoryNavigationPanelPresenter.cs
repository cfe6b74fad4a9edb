/*
 * Builds the breadcrumb trail for the directory object shown on the current page. It starts at the
 * object's DN and walks up through parent DNs, adding a ViewObject.aspx link for each level. The
 * walk stops at the first RDN of type dc or at a well-known backend configuration container, and
 * the list is then reversed so the root-most item comes first. The object's path comes from the
 * page's CurrentObjectInfo. If that is null, the path is read from the query string and the
 * object's own entry is shown as unavailable.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Pages;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
    /// <summary>
    /// Presents backlinks to root directory nodes.
    /// </summary>
    public class BrowseDirectoryNavigationPanelPresenter : AuthenticatedUserPresenter<IView>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="view">View interface.</param>
        public BrowseDirectoryNavigationPanelPresenter(IView view)
            : base(view)
        {
        }

        /// <summary>
        /// Gets backlinks to root directory nodes.
        /// </summary>
        /// <returns>A list of links on current page parent directory nodes.</returns>
        public IList<PathItem> GetPathItems()
        {
            // Every exit returns this list, so the caller never gets null; an empty list means no
            // breadcrumbs.
            List<PathItem> pathItems = new List<PathItem>();

            // Only pages that implement IDirectoryObjectPage get breadcrumbs; on any other page
            // the list stays empty.
            IDirectoryObjectPage directoryObjectParentPage = View.Page as IDirectoryObjectPage;

            if (directoryObjectParentPage == null) {
                return pathItems;
            }

            AdsPath objectPath = null;
            bool hasPathAccessError = false;

            if (directoryObjectParentPage.CurrentObjectInfo != null) {
                objectPath = directoryObjectParentPage.CurrentObjectInfo.Path;

                // Breadcrumbs are built only from DN-form paths; any other AdsPathType for a
                // loaded object gives an empty list.
                if (objectPath.PathType != AdsPathType.DN) {
                    return pathItems;
                }
            } else {
                // A null CurrentObjectInfo means the object itself could not be shown. The flag
                // replaces the object's own entry with the unavailable text, while its ancestors
                // are still linked.
                hasPathAccessError = true;

                // A parse failure (ArgumentException or FormatException) leaves objectPath null
                // and is handled below as an unavailable object. An absent parameter instead
                // returns an empty list straight away.
                try {
                    objectPath = QueryStringUtils.GetAdsPathParameter(View.Context);

                    if (objectPath == null) {
                        return pathItems;
                    }
                } catch (ArgumentException) {
                } catch (FormatException) {
                }

                if (objectPath == null || objectPath.PathType != AdsPathType.DN) {
                    pathItems.Add(new PathItem(null, Strings.UnavailableObject));
                    return pathItems;
                }
            }

            // Only ContainsKey is used, so the dictionary acts as a set and its bool values are
            // ignored. It is rebuilt on every call, and each entry asks NearestService.Backend for
            // a configuration container path.
            Dictionary<DN, bool> wellknownBackendContainers = GetWellknownBackendContainers();

            Ldap.DN objectDN = new Ldap.DN(objectPath.DN);

            // Example: for CN=John,OU=Sales,DC=corp,DC=local the loop adds John, then Sales, then
            // corp. It stops at DC=corp because that leaf's type is dc, so DC=local is never
            // added. After the reverse the trail reads corp, Sales, John.
            for (DN currentDN = objectDN; currentDN.Rdns.Count > 0; currentDN = currentDN.Parent) {
                Rdn leaf = currentDN.Leaf;

                bool isLastItem = false;

                // The attribute type is compared case-insensitively, so both DC= and dc= end the
                // walk. Backend containers are matched by DN equality.
                if (StringComparer.OrdinalIgnoreCase.Equals("dc", leaf.Type) || wellknownBackendContainers.ContainsKey(currentDN)) {
                    isLastItem = true;
                }

                // This is true only on the first iteration, where currentDN is still the object's
                // own DN.
                if (currentDN == objectDN && hasPathAccessError != false) {
                    pathItems.Add(new PathItem(null, Strings.UnavailableObject));
                } else {
                    // Each link keeps the server part of the original path, so it resolves against
                    // the same server as the current object.
                    string pathItemUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", new AdsPath(objectPath.Server, currentDN.ToString()).ToString());
                    string pathItemName = AdsiHelper.ExtractObjectName(currentDN);
                    pathItems.Add(new PathItem(pathItemUrl, pathItemName));
                }

                if (isLastItem) {
                    break;
                }
            }

            // The walk collects items leaf-first, so the list is reversed to run from the root
            // down to the object.
            pathItems.Reverse();

            return pathItems;
        }

        private Dictionary<DN, bool> GetWellknownBackendContainers()
        {
            return new Dictionary<DN, bool>() {
                { GetWellknownBackendObjectDN("AccessControlRoles"), false },
                { GetWellknownBackendObjectDN("BusinessUnits"), false },
                { GetWellknownBackendObjectDN("BusinessRules"), false },
                { GetWellknownBackendObjectDN("PropertyPatterns"), false },
                { GetWellknownBackendObjectDN("ManagedDomains"), false }
            };
        }

        /// <summary>
        /// Converts the backend's ADS path for the alias into a DN so it can be matched against the
        /// DNs produced during the walk.
        /// </summary>
        private DN GetWellknownBackendObjectDN(string alias)
        {
            AdsPath path = new AdsPath(NearestService.Backend.GetConfigurationContainerPath(alias));
            return new DN(path.DN);
        }
    }
}
