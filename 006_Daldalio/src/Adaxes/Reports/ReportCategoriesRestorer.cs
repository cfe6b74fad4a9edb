/*
 * Remembers which report categories a report or report overview belongs to and adds it back to
 * them later. SaveCategories finds the objects listed in the object's memberOf and stores their
 * objectGuid values in "adm-LastKnownReportCategoriesGuid". RestoreCategories looks those GUIDs up
 * in the report categories container, appends the object's DN to each category's member attribute,
 * and then clears the stored attribute. It does nothing unless a save has stored GUIDs first.
 * Failures to add the object to a category are kept as warnings for GetWarnings instead of being
 * thrown. The static helpers recognise a reports or report overviews container and save categories
 * for every report and report overview found from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Reports.Overviews;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports {

  internal class ReportCategoriesRestorer {
    private readonly IAdmObject admObject;
    /// <summary>
    /// Created only when the first warning is added, so GetWarnings returns null, not an empty
    /// array, when there were no warnings.
    /// </summary>
    private List<string> warnings;

    public ReportCategoriesRestorer(IAdmObject admObject) {
      this.admObject = admObject;
    }

    public string[] GetWarnings() {
      return warnings?.ToArray();
    }

    public void SaveCategories() {
      // An attribute-scoped query over the object's own memberOf, so each result is an object the
      // report belongs to, loaded with only its objectGuid.
      DirectorySearcher searcher = DirectorySearcherBuilder.Default(admObject.ObjectInfo.Path)
        .AttributeScope(Ldap.AttributeNames.MemberOf)
        .AddPropertiesToLoad("objectGuid")
        .Build();

      List<byte[]> objectGuids = new List<byte[]>();

      // Results that have no objectGuid are skipped.
      foreach (AdmSearchResult sr in searcher) {
        if (sr.ContainsProperty("objectGuid")) {
          byte[] guid = (byte[])sr.Properties["objectGuid"].Value;
          objectGuids.Add(guid);
        }
      }

      // When no GUIDs are found, null is put in place of an empty array. The attribute is then
      // committed by name through SetInfoEx.
      admObject.Put("adm-LastKnownReportCategoriesGuid", objectGuids.Count > 0 ? objectGuids.ToArray() : null);
      ((IAdmTop)admObject).SetInfoEx(new string[] { "adm-LastKnownReportCategoriesGuid" });
    }

    public void RestoreCategories() {
      byte[][] categoryIDs = AdsiHelper.GetAttributeValues<byte[]>(admObject, "adm-LastKnownReportCategoriesGuid", false);
      // If nothing was saved, there is nothing to restore and the attribute is left as it is.
      if (categoryIDs == null || categoryIDs.Length == 0) {
        return;
      }

      // The search is limited to the report categories container. Saved GUIDs of memberOf entries
      // outside that container therefore match nothing and are not restored.
      DirectorySearcher searcher = DirectorySearcherBuilder.Default(
        BackendInfo.GetContainerPath(BackendContainerPaths.ReportCategories))
        .AddPropertiesToLoad("objectGuid", Ldap.AttributeNames.ObjectClass)
        .Criteria(Criteria.Create<byte[]>("objectGuid", categoryIDs, "*"))
        .Build();

      foreach (AdmSearchResult sr in searcher) {
        IAdmObject adsiReportCategory = AdmObjectBinder.BindToObject(sr, null, false);
        try {
          // APPEND adds the DN without replacing existing members. Each category is saved on its
          // own, so one failure does not stop the rest.
          adsiReportCategory.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "member",
            new object[] { admObject.ObjectInfo.DN.ToString() });
          adsiReportCategory.SetInfo();
        } catch (Exception e) {
          string objType = AdsiHelper.GetObjectClassName(admObject);
          string reportOrReportOverviewObjectName;
          if (StringComparer.OrdinalIgnoreCase.Equals(Ldap.ObjectClassNames.AdmReport, objType)) {
            reportOrReportOverviewObjectName = ObjectNameHelper.GetConfigObjectName(admObject, ObjectNameFormattingOptions.None, BackendContainerPaths.Reports);
          } else if (StringComparer.OrdinalIgnoreCase.Equals(Ldap.ObjectClassNames.AdmReportOverview, objType)) {
            reportOrReportOverviewObjectName = ObjectNameHelper.GetConfigObjectName(admObject, ObjectNameFormattingOptions.None, BackendContainerPaths.ReportOverviews);
          } else {
            reportOrReportOverviewObjectName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(admObject);
          }
          string reportCategoryName = ObjectNameHelper.GetObjectName(adsiReportCategory, ObjectNameFormattingOptions.None);
          string warning = String.Format(CultureInfo.CurrentCulture, Daldalio.Adaxes.Adsi.Resources.ReportStrings.WraningAddToReportCategoryTemplate,
              reportOrReportOverviewObjectName, reportCategoryName, e.Message);
          AddWarning(warning);
        }
      }

      // The saved GUIDs are cleared once every category has been tried, even if some failed. After
      // that, the failures remain only as warnings.
      admObject.Put("adm-LastKnownReportCategoriesGuid", null);
      ((IAdmTop)admObject).SetInfoEx(new string[] { "adm-LastKnownReportCategoriesGuid" });
    }

    public static bool IsReportsOrReportOverviewsContainer(IAdmObject containerObj) {
      string objectClassName = AdsiHelper.GetObjectClassName(containerObj);
      // Only plain container objects qualify. Report or report overview objects themselves return
      // false.
      if (!StringComparer.OrdinalIgnoreCase.Equals(objectClassName, Ldap.ObjectClassNames.Container)) {
        return false;
      }

      DN reportsConfigParentDN = new DN(BackendInfo.GetContainerPath(BackendContainerPaths.Reports).DN);
      if (containerObj.ObjectInfo.DN.IsDescendantOf(reportsConfigParentDN)) {
        return true;
      }

      DN reportOverviewsConfigParentDN = new DN(BackendInfo.GetContainerPath(BackendContainerPaths.ReportOverviews).DN);
      if (containerObj.ObjectInfo.DN.IsDescendantOf(reportOverviewsConfigParentDN)) {
        return true;
      }

      return false;
    }

    /// <param name="containerObj">The report or report overview container.
    /// It shouldn't be a server or cluster node because it isn't supported yet.</param>
    public static void SaveForChildObjects(IAdmObject containerObj) {
      // Searches from the container for objects of the report and report overview types, loading
      // only their GUID and class.
      DirectorySearcher searcher = DirectorySearcherBuilder.Default(containerObj.ObjectInfo.Path)
        .AddPropertiesToLoad("objectGuid", Ldap.AttributeNames.ObjectClass)
        .Criteria(new Criteria().AddTypes(new[] { Ldap.ObjectClassNames.AdmReport, Ldap.ObjectClassNames.AdmReportOverview }))
        .Build();

      // Use the same search parameters of searcher.FindAll() for enumeration below using foreach loop
      AdmSearchResult[] searchResults;
      // All results are fetched and the iterator is disposed before any save starts, so the writes
      // below do not happen while the search is still open.
      using (ISearchResultIterator iterator = searcher.ExecuteSearch()) {
        searchResults = iterator.FetchAll();
      }

      foreach (AdmSearchResult searchResult in searchResults) {
        IAdmObject reportOrReportOverview = AdmObjectBinder.BindToObject(searchResult, null, false);
        // SaveCategories never adds warnings. An exception from one object stops the loop, so the
        // objects after it are not saved.
        ReportCategoriesRestorer restorer = new ReportCategoriesRestorer(reportOrReportOverview);
        restorer.SaveCategories();
      }
    }

    private void AddWarning(string warning) {
      // The list is created lazily, which is why GetWarnings can return null.
      if (this.warnings == null) {
        this.warnings = new List<string>();
      }
      this.warnings.Add(warning);
    }
  }
}
