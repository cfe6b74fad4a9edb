using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership.ParentGroups
{

  /// <summary>
  /// Defines parent groups list view data provider.
  /// </summary>
  public class ParentGroupsListViewDataProvider : MembershipListViewDataProvider
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="ParentGroupsListViewDataProvider"/>.
    /// </summary>
    /// <param name="admObject">Directory object which parent groups will be loaded.</param>
    /// <param name="loadIndirectParentGroups">True if indirect membership should be loaded.</param>
    /// <param name="criteriaSettings">Criteria search settings.</param>
    /// <param name="dataProviderContext">Membership list view data provider context.</param>
    /// <param name="directoryObjectProvider"><see cref="IDirectoryObjectProvider"/> implementation instance.</param>
    /// <param name="fetchTaskFactory">Factory which is used for creation <see cref="FetchParentGroupListItemTask"/> instances.</param>
    /// <param name="resourceProvider"><see cref="IResourceProvider"/> implementation instance.</param>
    /// <param name="managedDomainsUtils"><see cref="IManagedDomainsUtils"/> instance.</param>
    /// <param name="listItemValuesCreator">Delegate which creates <see cref="IListItemValues" /> implementation instances.</param>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="admObject" /> is null.</exception>
    /// <exception cref="ArgumentNullException">If <paramref name="dataProviderContext"/> is null.</exception>
    /// <exception cref="ArgumentNullException">If <paramref name="fetchTaskFactory"/> is null.</exception>
    public ParentGroupsListViewDataProvider(
      IDirectoryObject admObject,
      bool loadIndirectParentGroups,
      CriteriaSettingsDto criteriaSettings,
      MembershipListViewDataProviderContext dataProviderContext,
      IDirectoryObjectProvider directoryObjectProvider,
      Func<FetchParentGroupListItemTaskParams, FetchParentGroupListItemTask> fetchTaskFactory,
      IResourceProvider resourceProvider,
      IManagedDomainsUtils managedDomainsUtils,
      Func<IListItemValues> listItemValuesCreator) :
      base(dataProviderContext,
        CreateFetchItemTask(
          admObject,
          loadIndirectParentGroups,
          criteriaSettings,
          dataProviderContext,
          fetchTaskFactory),
        directoryObjectProvider,
        resourceProvider,
        managedDomainsUtils,
        listItemValuesCreator)
    {
    }

    #endregion

    #region Private members

    /// <summary>
    /// Runs inside the base constructor call, before this instance exists, which is why it is
    /// static and does its own argument checks.
    /// </summary>
    private static IFetchMembershipListItemTask CreateFetchItemTask(
      IDirectoryObject admObject,
      bool loadIndirectParentGroups,
      CriteriaSettingsDto criteriaSettings,
      MembershipListViewDataProviderContext dataProviderContext,
      Func<FetchParentGroupListItemTaskParams, FetchParentGroupListItemTask> fetchTaskFactory)
    {
      // These checks must happen here, not in the constructor body, because the base constructor
      // runs first and would otherwise receive a task built from null arguments.
      if (admObject == null)
        throw new ArgumentNullException("admObject");
      if (dataProviderContext == null)
        throw new ArgumentNullException("dataProviderContext");
      if (fetchTaskFactory == null)
        throw new ArgumentNullException("fetchTaskFactory");

      // The params constructor repeats the null checks for the context and object; keeping both
      // means the exception names the argument even if this order changes.
      var fetchParentGroupsTaskParams = new FetchParentGroupListItemTaskParams(
        dataProviderContext, 
        admObject,
        loadIndirectParentGroups,
        criteriaSettings);
      // Whatever the factory returns becomes the base class's fetch task; a null result is not
      // checked here and would be passed on as is.
      var fetchParentGroupsTask = fetchTaskFactory.Invoke(
        fetchParentGroupsTaskParams);
      
      // Returned as the membership task interface, so the base class stays independent of the
      // parent groups task type.
      return fetchParentGroupsTask;
    }

    #endregion
  }
}
