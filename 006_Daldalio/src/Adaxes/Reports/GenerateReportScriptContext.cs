using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Net;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Scripting;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Reports {
  /// <summary>
  /// Provides scripting context for generate report scripts.
  /// </summary>
  public class GenerateReportScriptContext : ReportScriptContextBase {
    /// <summary>
    /// Created lazily on the first DirectorySearcher read and then reused, so later changes to the
    /// report arguments do not rebuild it.
    /// </summary>
    private DirectorySearcher searcher;
    private readonly AdmListItems items;

    /// <summary>
    /// Holds the caller's extra properties until the searcher is built, then is cleared; MoveNext
    /// refills it from the searcher on first use.
    /// </summary>
    private string[] propertiesToFetch;
    private ICriteriaItemParser criteriaParser;

    /// <summary>
    /// Initializes a new instance of the <see cref="GenerateReportScriptContext"/> class.
    /// </summary>
    /// <exception cref="ArgumentNullException">Is thrown if <paramref name="arguments"/> is a null reference (Nothing in Visual Basic).</exception>
    public GenerateReportScriptContext(IAdmReportArguments arguments, AdmListItems items, ClientContext recipientClientContext, NetworkCredential runAs, string[] propertiesToFetch) : base(recipientClientContext, runAs, arguments) {
      // Checked again here because the base constructor has already received the arguments before
      // this body runs.
      if (arguments == null) {
        throw new ArgumentNullException("arguments");
      }
      this.items = items ?? throw new ArgumentNullException("items");
      this.propertiesToFetch = propertiesToFetch;
    }

    internal override void PerformPostExecutionTasks() {
      // nothing to do here
    }

    internal override string GetContextVariableName() {
      return "Context";
    }

    internal override void AddInitScripts(PowerShell ps) {
      base.AddInitScripts(ps);
      // Runs after the base init scripts so that the context variable already exists when its
      // CriteriaParser is assigned, e.g. "$Context.CriteriaParser = New-AdmCriteriaParser".
      var sr = String.Format(CultureInfo.InvariantCulture, "${0}.CriteriaParser = New-AdmCriteriaParser", GetContextVariableName());
      ps.AddScript(sr);
    }

    public AdmListItems Items {
      get {
        return this.items;
      }
    }

    /// <summary>
    /// Gets the first found DirectorySearcher for GET/GETSCOPE report criteria.
    /// </summary>
    /// <value>
    /// The directory searcher.
    /// </value>
    /// <remarks>It can return <see langword="null"/>.</remarks>
    public DirectorySearcher DirectorySearcher {
      get {
        try {
          // Errors are logged rather than thrown, so scripts see null and must check for it.
          return GetDirectorySearcher();
        }
        catch (Exception e) {
          LogMessage(e.Message, ExecuteScriptLogMessageType.Error);
          return null;
        }
      }
    }

    public ICriteriaItemParser CriteriaParser {
      set {
        this.criteriaParser = value;
      }
    }

    /// <summary>
    /// Moves to next item in the list of items returned by iterator, and check whether the next item is exists.
    /// </summary>
    /// <param name="iterator">The search result iterator that will return a data item.</param>
    /// <returns>true if there is next data item; otherwise false.</returns>
    public bool MoveNext(ISearchResultIterator iterator) {
      // Computed once per context. If the searcher was never built, no properties are requested.
      // If the searcher was built, the merged list it stored is used.
      if (propertiesToFetch == null) {
        propertiesToFetch = (searcher == null) ? Array.Empty<string>() : searcher.GetPropertiesToLoad();
      }

      return items.NextSearchResult(iterator, propertiesToFetch);
    }

    /// <summary>
    /// Checks whether the specified result retrieving from DirectorySearcher is a disabled account.
    /// </summary>
    /// <returns>Returns true if <paramref name="searchResult"/> is a disabled account; otherwise false.</returns>
    public bool IsAccountDisabled(IAdmSearchResult searchResult) {
      if (searchResult == null) {
        return false;
      }
      if (!searchResult.ContainsProperty(Ldap.AttributeNames.UserAccountControl)) {
        return false;
      }
      // Only the first value counts. The flag test is a bitwise AND, so other set UAC bits do not
      // affect the result.
      var uac = (object[])((searchResult.GetPropertyByName(Ldap.AttributeNames.UserAccountControl)).Values);
      if ((uac == null) || (uac.Length == 0)) {
        return false;
      }
      int uacValue = (int)uac[0];
      return (uacValue & (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
    }

    /// <summary>
    /// Checks whether the specified result retrieving from DirectorySearcher is a expired account.
    /// </summary>
    /// <returns>Returns true if <paramref name="searchResult"/> is a expired account; otherwise false.</returns>
    public bool IsAccountExpired(IAdmSearchResult searchResult) {
      if (searchResult == null) {
        return false;
      }
      if (!searchResult.ContainsProperty(Ldap.AttributeNames.AccountExpires)) {
        return false;
      }
      var values = (object[])((searchResult.GetPropertyByName(Ldap.AttributeNames.AccountExpires)).Values);
      if ((values == null) || (values.Length == 0)) {
        return false;
      }
      object accountExpires = values[0];
      long largeIntegerValue;
      // Values that are not stored as a long are treated as not expired rather than converted.
      if (accountExpires is long) {
        largeIntegerValue = (long)accountExpires;
      } else {
        return false;
      }
      // The never and unspecified sentinels must be excluded before conversion, because they do
      // not map to real expiry dates.
      if (AdsLargeInteger.IsNever(largeIntegerValue) || AdsLargeInteger.IsUnspecified(largeIntegerValue)) {
        return false;
      }
      DateTime accountExpiresDateTime = AdsiConvert.ToDateTime(largeIntegerValue);
      // Compares against local time, so AdsiConvert.ToDateTime is expected to return local time as
      // well.
      return accountExpiresDateTime < DateTime.Now;
    }

    /// <summary>
    /// Checks whether the specified object is a security group.
    /// </summary>
    /// <param name="obj">The object to check.</param>
    /// <returns>True if obj is a security group.</returns>
    public bool IsSecurityGroup(object obj) {
      IAdmSearchResult searchResult = obj as IAdmSearchResult;
      if (searchResult != null) {
        // A null Security result counts as false.
        return new GroupTypeValue(searchResult).Security == true;
      }
      IAdmTop admTop = obj as IAdmTop;
      if (admTop != null) {
        return new GroupTypeValue(admTop).Security == true;
      }
      // Anything other than a search result or a directory object is rejected, including null.
      throw new ArgumentException(null, "obj");
    }

    /// <summary>
    /// Checks whether the specified search result is protected from deletion.
    /// </summary>
    /// <param name="searchResult">The search result to check.</param>
    /// <param name="parentSecurityDescriptor">ParentSecurityDescriptor of AdmTop object or an empty byte array if absent.</param>
    /// <returns>True if the search result is protected from deletion.</returns>
    public bool IsSearchResultProtectedFromDeletion(IAdmSearchResult searchResult, object parentSecurityDescriptor) {
      if (searchResult == null) {
        return false;
      }
      // A null parent descriptor means the check cannot be made, so the result is reported as not
      // protected.
      if (parentSecurityDescriptor == null) {
        return false;
      }
      if (!searchResult.ContainsProperty(Ldap.AttributeNames.NTSecurityDescriptor)) {
        return false;
      }
      var values = (object[])((searchResult.GetPropertyByName(Ldap.AttributeNames.NTSecurityDescriptor)).Values);
      if ((values == null) || (values.Length == 0)) {
        return false;
      }
      return IsProtectedFromDeletion(values[0], parentSecurityDescriptor);
    }


    /// <summary>
    /// Creates DirectorySearcher based on a report criteria or returns an existing one.
    /// </summary>
    /// <returns>DirectorySearcher instance.</returns>
    private DirectorySearcher GetDirectorySearcher() {
      if (this.searcher == null) {
        if (ReportArguments.Scope == null) {
          // With no scope set, a GETSCOPE scope is built, and its base path and result source are
          // then cleared so the search runs through ADSI with no base object.
          AdmReportScope scope = new AdmReportScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION/* Needed for backward compatibility */);
          searcher = scope.CreateSearcher(ReportArguments, false);
          searcher.SearchParameters.BaseObjectPath = null;
          searcher.SearchParameters.SearchResultSourceFactory = null; // Use ADsi as a default
        } else {
          if (ReportArguments.Scope is not IReportScope scope) {
            throw new InvalidOperationException(String.Format(
              System.Globalization.CultureInfo.CurrentCulture,
              ReportStrings.ErrorCantCastReportScopeTemplate,
              typeof(IReportScope)));
          }
          this.searcher = scope.CreateSearcher(ReportArguments, false);
        }

        // Caller-requested properties are added before the search action is processed, so that the
        // action sees them.
        string[] additionalProperties = this.propertiesToFetch;
        if ((additionalProperties != null) && (additionalProperties.Length > 0)) {
          this.searcher.SearchParameters.PropertiesToLoad.AddRange(this.propertiesToFetch);
        }

        ISearchAction searchAction = searcher.ProcessSearchActionCommand();
        // Case-insensitive to match LDAP attribute names, so the same name with different casing
        // is not requested twice.
        HashSet<string> propertiesToLoad = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        propertiesToLoad.UnionWith(searcher.GetPropertiesToLoad());
        // If the descriptor was already requested, the action's extra mask bits are added to the
        // existing masks. Otherwise the masks are replaced and the descriptor is requested. Either
        // way, nTSecurityDescriptor is always loaded.
        if (propertiesToLoad.Contains(Ldap.AttributeNames.NTSecurityDescriptor)) {
          this.searcher.SecurityMasks |= searchAction.AdditionalSecurityDescriptorInfo;
        } else {
          this.searcher.SecurityMasks = searchAction.AdditionalSecurityDescriptorInfo;
          propertiesToLoad.Add(Ldap.AttributeNames.NTSecurityDescriptor);
        }
        propertiesToLoad.UnionWith(searchAction.AdditionalRequestedProperties);
        this.propertiesToFetch = propertiesToLoad.ToArray();
        this.searcher.SetPropertiesToLoad(this.propertiesToFetch);
        // Cleared so that MoveNext reloads the final list from the searcher, including the
        // properties added by the action.
        this.propertiesToFetch = null;

        //custom criteria code
        Criteria criteria = this.searcher.Criteria;
        if (criteria == null) {
          criteria = new Criteria();
        }
        // An existing parser on the criteria is kept unless a parser was assigned here.
        if (this.criteriaParser != null) {
          criteria.SetParser(this.criteriaParser);
        }
        this.searcher.Criteria = criteria;
      }
      return this.searcher;
    }
  }
}
