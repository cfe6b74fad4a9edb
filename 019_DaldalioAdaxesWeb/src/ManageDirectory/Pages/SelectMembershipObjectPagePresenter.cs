using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.UserControls;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;
using ADSI = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
    /// <summary>
    /// Represents the common presenter part of a page enabling to choose a directory object in one
    /// of the controlled domains.
    /// </summary>
    public abstract class SelectMembershipObjectPagePresenter :
        AuthenticatedUserPresenter<ISelectMembershipObjectPage>
    {
        /// <summary>
        /// All three filters start null. Null or empty counts as unset in
        /// DetermineAppropriateFilter and AddItselfExclusion.
        /// </summary>
        private string filter;
        private string currentDomainFilter;
        private string currentForestFilter;

        private ManagedDomain targetObjectDomain;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectMembershipObjectPagePresenter"/> class.
        /// </summary>
        /// <param name="view">The view that uses this presenter.</param>
        protected SelectMembershipObjectPagePresenter(ISelectMembershipObjectPage view)
            : base(view)
        {
            // The control events are hooked in Init so they are attached before the control loads
            // and searches. Load binds the target and builds the filters.
            View.Init += View_Init;
            View.Load += View_Load;
        }

        /// <summary>
        /// Gets the greater filter that is to be used with current search root object.
        /// </summary>
        /// <value>The filter.</value>
        protected string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        /// <summary>
        /// Gets the filter that is to be used with current search root object and current domain.
        /// </summary>
        /// <value>The filter.</value>
        protected string CurrentDomainFilter
        {
            get { return currentDomainFilter; }
            set { currentDomainFilter = value; }
        }

        /// <summary>
        /// Gets the filter that is to be used when search root object is located in a different
        /// domain and the search is performed in the forest of the current domain.
        /// </summary>
        /// <value>The filter.</value>
        protected string CurrentForestFilter
        {
            get { return currentForestFilter; }
            set { currentForestFilter = value; }
        }

        /// <summary>
        /// Gets the target object domain.
        /// </summary>
        /// <value>The target object domain.</value>
        protected ManagedDomain TargetObjectDomain
        {
            get { return targetObjectDomain; }
        }

        /// <summary>
        /// Gets an LDAP filter that was specified as a query string parameter and which may be used
        /// to further limit the results of the search.
        /// </summary>
        /// <value>LDAP filter that was specified as query string parameter.</value>
        protected string AdditionalFilter
        {
            get
            {
                // Note that we need to use QueryString collection directly here instead of invoking
                // QueryStringUtils.GetStringParameter method since the latter verifies that resulting
                // string is "safe" and we may get rejected with a "Potentially dangerous Request.QueryString
                // value..." since LDAP filter may contain some dangerous characters such as '<'.
                return View.Context.Request.QueryString["ldapFilter"];
            }
        }

        /// <summary>
        /// Adds the itself exclusion.
        /// </summary>
        protected void AddItselfExclusion()
        {
            // Without objectGuid the filters are left unchanged, and the target itself can appear
            // in the results.
            byte[] guidBytes = AdsiHelper.GetSinglePropertyValue<byte[]>(View.TargetObject, "objectGuid");
            if (guidBytes != null)
            {
                string exclusionPart = FilterBuilder.CreateNegation(FilterBuilder.Create("objectGuid", guidBytes));

                // Empty filters stay empty. This keeps the fallback order in
                // DetermineAppropriateFilter intact, instead of it picking a filter that holds
                // only the exclusion.
                if (!String.IsNullOrEmpty(Filter))
                {
                    Filter = "(&" + Filter + exclusionPart + ")";
                }
                if (!String.IsNullOrEmpty(CurrentForestFilter))
                {
                    CurrentForestFilter = "(&" + CurrentForestFilter + exclusionPart + ")";
                }
                if (!String.IsNullOrEmpty(CurrentDomainFilter))
                {
                    CurrentDomainFilter = "(&" + CurrentDomainFilter + exclusionPart + ")";
                }
            }
        }

        /// <summary>
        /// Determines the appropriate filter.
        /// </summary>
        protected string DetermineAppropriateFilter()
        {
            // Called for every search, so the result follows the search base selected in the
            // control at that moment, not the one set at load.
            AdsPath searchRoot = new AdsPath(View.SelectObjectControl.SearchBaseObjectPath);
            // TargetObjectDomain is null when no adsPath was passed. In that case, and for a
            // namespace-root search, Filter is always used.
            if (searchRoot.PathType == AdsPathType.NamespaceRoot || TargetObjectDomain == null)
            {
                return Filter;
            }

            DN searchRootDN = new DN(searchRoot.DN);
            string searchRootDomainName = Transform.ExtractDomainNameFromDN(searchRootDN);
            // Domain names are compared case-insensitively. In the target's own domain the order
            // is CurrentDomainFilter, then CurrentForestFilter, then Filter.
            if (StringComparer.OrdinalIgnoreCase.Equals(TargetObjectDomain.Name, searchRootDomainName))
            {
                if (!String.IsNullOrEmpty(CurrentDomainFilter))
                {
                    return CurrentDomainFilter;
                }
                if (!String.IsNullOrEmpty(CurrentForestFilter))
                {
                    return CurrentForestFilter;
                }
                return Filter;
            }

            // In another domain of the target's forest CurrentForestFilter is preferred. A domain
            // outside the forest gets only Filter.
            ManagedDomainCache managedDomainCache = new ManagedDomainCache(View.Context);
            ICollection<ManagedDomain> domainsFromTheSameForest =
                managedDomainCache.GetDomainsFromTheSameForest(TargetObjectDomain.Name);

            bool isInTheSameForest = false;
            foreach (ManagedDomain domain in domainsFromTheSameForest)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, searchRootDomainName))
                {
                    isInTheSameForest = true;
                    break;
                }
            }
            if (isInTheSameForest)
            {
                if (!String.IsNullOrEmpty(CurrentForestFilter))
                {
                    return CurrentForestFilter;
                }
                return Filter;
            }
            return Filter;
        }

        /// <summary>
        /// Sets the default selected domain.
        /// </summary>
        protected void SetDefaultSelectedDomain()
        {
            ManagedDomainCache managedDomainCache = new ManagedDomainCache(View.Context);
            // The domain parameter only sets the first search base, so postbacks keep the user's
            // choice. A domain whose default naming context is not bindable is ignored.
            if (!View.Page.IsPostBack)
            {
                string domainName = QueryStringUtils.GetStringParameter(View.Context, "domain");
                if (!String.IsNullOrEmpty(domainName))
                {
                    ManagedDomain domain = managedDomainCache.GetDomain(domainName);
                    if (domain.IsDefaultContextBindable)
                    {
                        View.SelectObjectControl.SearchBaseObjectPath = new AdsPath(
                            domain.Name, domain.DefaultNamingContext).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the search filters for the object selection control
        /// </summary>
        protected abstract void BuildSearchFilters();

        /// <summary>
        /// Gets the search filter for selected domain.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetSearchFilterForSelectedDomain();

        /// <summary>
        /// Sets the root domains for the object selection control
        /// </summary>
        protected abstract void SetRootDomains();

        #region Event Handling

        private void View_Load(object sender, EventArgs args)
        {
            // Check if the dialog confirmation message needs to be overriden.
            string confirmMessageOverride = QueryStringUtils.GetStringParameter(View.Context, "confirm");
            // An empty or absent value leaves the control's own confirmation text.
            if (!String.IsNullOrEmpty(confirmMessageOverride))
            {
                View.SelectObjectControl.SelectObjectConfirmation = confirmMessageOverride;
            }

            // Check if a confirm javascript method has been set.
            string callbackMethod = View.Context.Request.QueryString["callbackMethod"];
            // callbackMethod is read raw from the query string. It is used only when it forms a
            // plain or dotted identifier.
            if (!String.IsNullOrEmpty(callbackMethod) && IsScriptFunctionName(callbackMethod))
            {
                View.ClientSideCallbackFunctionName = callbackMethod;
            }

            // Load object passed.
            try
            {
                // The target and its domain must be set before BuildSearchFilters. The filters
                // must be built before SetRootDomains, which tests which of them are empty and
                // reads state set while building them.
                AdsPath adsPath = QueryStringUtils.GetAdsPathParameter(View.Context);
                if (adsPath != null)
                {
                    View.TargetObject = BindToDirectoryObject(adsPath);

                    AdsPath boundObjectADsPath = new AdsPath(View.TargetObject.ADsPath);
                    DN boundObjectDN = new DN(boundObjectADsPath.DN);
                    string boundObjectDomainName = Transform.ExtractDomainNameFromDN(boundObjectDN);
                    ManagedDomainCache managedDomainCache = new ManagedDomainCache(View.Context);
                    targetObjectDomain = managedDomainCache.GetDomain(boundObjectDomainName);
                }
                BuildSearchFilters();
                SetRootDomains();
            }
            catch (COMException ex)
            {
                // A directory error while binding or building is shown on the page. Any filters or
                // roots already assigned before the error stay as they are.
                OperationResult operationResult = OperationResult.CreateErrorOperationResult(ex, null);
                View.DisplayResult(operationResult);
            }
        }

        private static bool IsScriptFunctionName(string name)
        {
            // Accepts identifiers made of letters, digits, _ and $, not starting with a digit,
            // joined by single dots. For example "app.onSelect" passes, while "alert(1)" and
            // "a..b" fail. \z also rejects a trailing newline that $ would let through.
            return Regex.IsMatch(name,
                @"^[\p{L}_$][\p{L}\p{Nd}_$]*(\.[\p{L}_$][\p{L}\p{Nd}_$]*)*\z",
                RegexOptions.CultureInvariant);
        }

        private void View_Init(object sender, EventArgs e)
        {
            View.SelectObjectControl.Load += SelectObjectControl_Load;
            View.SelectObjectControl.SearchFilterBuild += SelectObjectControl_SearchFilterBuild;
        }

        private void SelectObjectControl_SearchFilterBuild(object sender, SearchFilterBuildEventArgs e)
        {
            // The filter is recomputed on every search, so a change of search base takes effect
            // without rebuilding the stored filters.
            e.ResultFilter = GetSearchFilterForSelectedDomain();
        }

        private void SelectObjectControl_Load(object sender, EventArgs e)
        {
            // An empty title from a subclass leaves the view's existing title unchanged.
            if (!String.IsNullOrEmpty(SelectObjectPageTitle))
            {
                View.Title = SelectObjectPageTitle;
            }
            if (!String.IsNullOrEmpty(SelectObjectControlTitle))
            {
                View.SelectObjectControl.Title = SelectObjectControlTitle;
            }
        }

        /// <summary>
        /// Gets the page caption for SelectObjectControl.aspx page.
        /// </summary>
        /// <value>The select object page title.</value>
        protected abstract string SelectObjectPageTitle { get; }

        /// <summary>
        /// Gets the control's title inside the SelectObjectControl.aspx page.
        /// </summary>
        /// <value>The select object control title.</value>
        protected abstract string SelectObjectControlTitle { get; }

        #endregion

        #region LDAP filter parts

        /// <summary>
        /// Represents a part of a filter used to match security groups.
        /// </summary>
        protected static readonly string SecurityGroupsFilterPart = FilterBuilder.CreateExtensible(
            "groupType", "1.2.840.113556.1.4.803",
            unchecked((uint)ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED).ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Represents a part of a filter used to exclude builtin groups.
        /// </summary>
        protected static readonly string ExcludeBuiltinGroupsFilterPart = "(!"
            + FilterBuilder.CreateBitAndMatch("groupType", 1) + ")";

        /// <summary>
        /// Represents a part of a filter to search all the groups.
        /// </summary>
        protected static readonly string AllGroupsFilterPart = FilterBuilder.CreateExtensible(
            "groupType", "1.2.840.113556.1.4.804", 14.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Represents a part of a filter used to search domain local groups.
        /// </summary>
        protected static readonly string LocalGroupsFilterPart = FilterBuilder.CreateBitOrMatch("groupType",
            (int)ADSI.ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_LOCAL_GROUP);
        #endregion
    }
}
