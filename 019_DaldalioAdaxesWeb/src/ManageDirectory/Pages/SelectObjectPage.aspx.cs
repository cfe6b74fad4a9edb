/*
 * Configures an object-picker page from query-string parameters and builds the LDAP filter its
 * search control uses. The constructor hooks the view's Init and Load events. Init sets titles,
 * the callback, the confirmation and the properties sent to the client, and registers the filter
 * handler. Load, on the first request only, sets the selection options and limits where a search
 * may start. The filter is built whenever the control raises SearchFilterBuild; it restricts
 * object types and can be ANDed with a named or raw LDAP filter.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.Utils;
using System.Web;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
    public class SelectObjectPagePresenter : AuthenticatedUserPresenter<ISelectObjectPage>
    {
        /// <summary>
        /// Compared as its decimal string, 805306368, against sAMAccountType when only principals
        /// are wanted.
        /// </summary>
        private const int NormalUserAccountSamType = 0x30000000;
        /// <summary>
        /// High bit of groupType, matched with a bitwise AND, so only groups with this bit set pass
        /// the principal filter.
        /// </summary>
        private const int SecurityEnabledGroupTypeFlag = unchecked((int)0x80000000);

        public SelectObjectPagePresenter(ISelectObjectPage view)
            : base(view)
        {
            View.Init += View_Init;
            View.Load += View_Load;
        }

        /// <summary>
        /// Read from the query string on each access; when absent or false, the object types come
        /// from the objectTypes and commonObjectTypes parameters instead.
        /// </summary>
        private bool SelectPrincipals
        {
            get { return QueryStringUtils.GetBooleanParameter(View.Context, "selectPrincipals", false); }
        }

        private void View_Init(object sender, EventArgs e)
        {
            // Filter building is deferred: the control raises this event when it needs a filter,
            // and the query string is read at that time.
            View.SelectObjectControl.SearchFilterBuild +=
                SelectObjectControl_SearchFilterBuild;

            string callbackMethod =
                QueryStringUtils.GetStringParameter(View.Context, "callbackMethod");
            if (!string.IsNullOrEmpty(callbackMethod))
            {
                View.ClientSideCallbackFunctionName = callbackMethod;
            }

            bool domainRootIsRootDse =
                QueryStringUtils.GetBooleanParameter(View.Context, "domainRootIsRootDse", false);
            View.SelectObjectControl.DomainRootIsRootDse = domainRootIsRootDse;

            string title =
                QueryStringUtils.GetStringParameter(View.Context, "title");
            // Both titles come straight from the query string and are HTML-encoded before they
            // reach the view.
            title = HttpUtility.HtmlEncode(title);

            string pageControlTitle = 
                QueryStringUtils.GetStringParameter(View.Context, "pageControlTitle");
            pageControlTitle = HttpUtility.HtmlEncode(pageControlTitle);

            // pageControlTitle is used only when title is also given; with no title, neither the
            // page title nor the control title changes.
            if (!string.IsNullOrEmpty(title))
            {
                View.Title = title;

                if (!string.IsNullOrEmpty(pageControlTitle))
                {
                    View.SelectObjectControl.Title = pageControlTitle;
                }
                else
                {
                    View.SelectObjectControl.Title = title;
                }
            }

            string confirm = QueryStringUtils.GetStringParameter(View.Context, "confirm");
            if (!string.IsNullOrEmpty(confirm))
            {
                View.SelectObjectControl.SelectObjectConfirmation = confirm;
            }

            if (SelectPrincipals)
            {
                // Selecting principals replaces whatever properties the control already sends with
                // objectSid alone.
                View.SelectObjectControl.PropertyNamesSerializedToClientSide =
                    new string[] { "objectSid" };
            }

            string[] additionalProperties = 
                QueryStringUtils.GetArrayStringParameter(View.Context, "additionalProperties");
            List<string> serializedProperties = new List<string>();

            // The final list is the current properties followed by additionalProperties, in that
            // order, with duplicates kept. Example: selectPrincipals=true and additionalProperties
            // naming mail gives objectSid, mail.
            foreach (string prop in View.SelectObjectControl.PropertyNamesSerializedToClientSide)
            {
                serializedProperties.Add(prop);
            }
            foreach (string prop in additionalProperties)
            {
                serializedProperties.Add(prop);
            }

            View.SelectObjectControl.PropertyNamesSerializedToClientSide =
                serializedProperties.ToArray();
        }

        private void View_Load(object sender, EventArgs args)
        {
            if (View.Page.IsPostBack)
            {
                return;
            }

            ManagedDomainCache managedDomainCache = new ManagedDomainCache(View.Context);

            bool autoStartSearch =
                QueryStringUtils.GetBooleanParameter(View.Context, "autoStartSearch", false);
            View.SelectObjectControl.AutoStartSearch = autoStartSearch;

            bool allowMultiselection =
                QueryStringUtils.GetBooleanParameter(View.Context, "dialogMultipleSelection", false);
            View.SelectObjectControl.AllowMultipleSelection = allowMultiselection;

            bool enableFooterPanel =
                QueryStringUtils.GetBooleanParameter(View.Context, "dialogFooterPanelVisible", false);
            View.SelectObjectControl.IsFooterPanelVisible = enableFooterPanel;

            string baseContainerDN =
                QueryStringUtils.GetStringParameter(View.Context, "baseContainerDN");
            if (!string.IsNullOrEmpty(baseContainerDN))
            {
                // baseContainerDN takes precedence over the domain and forest parameters. The
                // container is bound through the "Adaxes" server name, its ADsPath becomes the
                // only allowed search root, and the return skips the rest.
                AdsPath path = new AdsPath("Adaxes", null, baseContainerDN);
                Interop.Adsi.IAdmTop topObject =
                    AdmObjectFactory.GetObject<Interop.Adsi.IAdmTop>(path,
                    View.Context, default(Interop.Adsi.ADS_AUTHENTICATION_ENUM));
                View.SelectObjectControl.AllowedSearchRootNodePaths =
                    new string[] { topObject.ADsPath };

                return;
            }

            bool onlyCurrentForest =
                QueryStringUtils.GetBooleanParameter(View.Context, "onlyInCurrentForest", false);
            string domain = QueryStringUtils.GetStringParameter(View.Context, "domain");

            string baseObjectPath = null;
            if (!string.IsNullOrEmpty(domain))
            {
                try
                {
                    // An unknown domain raises InvalidDomainException, which is swallowed, so
                    // baseObjectPath stays null and the control's own search base is kept.
                    ManagedDomain managedDomain = managedDomainCache.GetDomain(domain);

                    baseObjectPath = new AdsPath(managedDomain.Name,
                        managedDomain.DefaultNamingContext).ToString();
                }
                catch (InvalidDomainException)
                {
                }
            }

            // Forest limiting needs both onlyInCurrentForest and domain; if either is missing,
            // searching in all domains is allowed.
            if (onlyCurrentForest && !string.IsNullOrEmpty(domain))
            {
                View.SelectObjectControl.AllowSearchInAllDomains = false;

                List<string> domainsFromSameForest = new List<string>();
                foreach (ManagedDomain managedDomain in managedDomainCache.GetDomainsFromTheSameForest(domain))
                {
                    // Domains that are not in the operating state are left out of the allowed
                    // roots.
                    if (managedDomain.Status != Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
                    {
                        continue;
                    }

                    // A domain whose default naming context is not bindable is still allowed if it
                    // is the requested domain itself, compared without case.
                    if (managedDomain.IsDefaultContextBindable
                        || StringComparer.OrdinalIgnoreCase.Equals(domain, managedDomain.Name))
                    {
                        AdsPath path = new AdsPath(
                            managedDomain.Name, managedDomain.DefaultNamingContext);
                        domainsFromSameForest.Add(path.ToString());
                    }
                }

                View.SelectObjectControl.AllowedSearchRootNodePaths =
                    domainsFromSameForest.ToArray();
            }
            else
            {
                View.SelectObjectControl.AllowSearchInAllDomains = true;
            }

            // Set after the forest branch, so a resolved domain becomes the starting point even
            // when searching across all domains is allowed.
            if (baseObjectPath != null)
            {
                View.SelectObjectControl.SearchBaseObjectPath = baseObjectPath;
            }
        }

        private void SelectObjectControl_SearchFilterBuild(object sender, SearchFilterBuildEventArgs e)
        {
            string objectTypesFilter = BuildObjectTypeFilter();

            string resultFilter;

            string filterParameter =
                QueryStringUtils.GetStringParameter(View.Context, "ldapFilter");
            // The ldapFilter value is first looked up as a well-known filter name; if there is no
            // such name, the value itself is used as a raw LDAP filter. Either way it is ANDed
            // with the object-type filter.
            if (!string.IsNullOrEmpty(filterParameter))
            {
                string wellKnownFilter =
                    WellKnownLdapFilters.GetFilterByName(filterParameter);
                if (!string.IsNullOrEmpty(wellKnownFilter))
                {
                    resultFilter =
                        Ldap.FilterBuilder.CombineWithAnd(objectTypesFilter, wellKnownFilter);
                }
                else
                {
                    resultFilter =
                        Ldap.FilterBuilder.CombineWithAnd(objectTypesFilter, filterParameter);
                }
            }
            else
            {
                resultFilter = objectTypesFilter;
            }

            e.ResultFilter = resultFilter;
        }

        /// <summary>
        /// Returns the object-type part of the search filter, or an empty string when no type
        /// restriction is requested.
        /// </summary>
        private string BuildObjectTypeFilter()
        {
            StringBuilder resultFilterBuilder = new StringBuilder();

            // Object types to choose.
            if (SelectPrincipals)
            {
                // Produces an OR of two terms: normal user accounts matched by sAMAccountType,
                // and, as a nested AND, groups whose groupType has the security-enabled bit.
                resultFilterBuilder.Append("(|");

                resultFilterBuilder.Append(Ldap.FilterBuilder.Create(
                    "sAMAccountType",
                    NormalUserAccountSamType.ToString(
                        System.Globalization.CultureInfo.InvariantCulture)));

                resultFilterBuilder.Append("(&");

                resultFilterBuilder.Append(
                    Ldap.FilterBuilder.Create("objectCategory", "group"));

                resultFilterBuilder.Append(
                    Ldap.FilterBuilder.CreateBitAndMatch("groupType",
                        SecurityEnabledGroupTypeFlag));

                resultFilterBuilder.Append(")");

                resultFilterBuilder.Append(")");
            }
            else
            {
                string[] objectTypes =
                    QueryStringUtils.GetArrayStringParameter(View.Context, "objectTypes");
                string objectTypesFilter = null;
                if (objectTypes.Length > 0)
                {
                    objectTypesFilter =
                        Ldap.FilterBuilder.CreateObjectTypesFilter(objectTypes);
                }

                string commonObjectTypes =
                    QueryStringUtils.GetStringParameter(View.Context, "commonObjectTypes");
                SearchObjectTypes commonObjectTypesEnum = SearchObjectTypes.None;
                if (!string.IsNullOrEmpty(commonObjectTypes))
                {
                    try
                    {
                        // The value must name SearchObjectTypes members; an unknown name throws
                        // ArgumentException, which is ignored, so the value stays None.
                        commonObjectTypesEnum =
                            (SearchObjectTypes)Enum.Parse(typeof(SearchObjectTypes), commonObjectTypes);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                string commonObjectTypesFilter =
                    AdditionalFilterBuilder.BuildObjectTypeFilter(commonObjectTypesEnum);

                // Each part that is present is wrapped in its own parentheses inside one OR.
                // Example: with both parts present the result is "(|(" + types + ")(" + common +
                // "))"; with neither, nothing is appended and the result is empty.
                if (!string.IsNullOrEmpty(objectTypesFilter) || !string.IsNullOrEmpty(commonObjectTypesFilter))
                {
                    resultFilterBuilder.Append("(|");

                    if (!string.IsNullOrEmpty(objectTypesFilter))
                    {
                        resultFilterBuilder.Append("(");
                        resultFilterBuilder.Append(objectTypesFilter);
                        resultFilterBuilder.Append(")");
                    }

                    if (!string.IsNullOrEmpty(commonObjectTypesFilter))
                    {
                        resultFilterBuilder.Append("(");
                        resultFilterBuilder.Append(commonObjectTypesFilter);
                        resultFilterBuilder.Append(")");
                    }

                    resultFilterBuilder.Append(")");
                }
            }

            return resultFilterBuilder.ToString();
        }
    }
}
