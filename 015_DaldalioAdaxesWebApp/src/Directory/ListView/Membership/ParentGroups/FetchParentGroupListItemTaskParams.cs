using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership.ParentGroups
{
  /// <summary>
  /// Defines common parameters for tasks which allows to load membership parent groups.
  /// </summary>
  public class FetchParentGroupListItemTaskParams
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="FetchParentGroupListItemTaskParams" />.
    /// </summary>
    /// <param name="dataProviderContext">Membership list view data provider context.</param>
    /// <param name="admObject">Directory object which parent groups will be loaded.</param>
    /// <param name="loadIndirectParentGroups">True if indirect membership should be loaded.</param>
    /// <param name="criteriaSettings">Criteria search settings.</param>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="dataProviderContext" /> is null.</exception>
    /// <exception cref="ArgumentNullException">If <paramref name="admObject" /> is null.</exception>
    public FetchParentGroupListItemTaskParams(
      MembershipListViewDataProviderContext dataProviderContext,
      IDirectoryObject admObject,
      bool loadIndirectParentGroups,
      CriteriaSettingsDto criteriaSettings)
    {
      // Both checks run before any field is assigned, so an instance never exists with a null
      // context or object; the properties can be read without null checks.
      if (dataProviderContext == null)
        throw new ArgumentNullException("dataProviderContext");
      if (admObject == null)
        throw new ArgumentNullException("admObject");

      this.dataProviderContext = dataProviderContext;
      this.admObject = admObject;
      // Stored as given; false limits the fetch to direct parent groups only.
      this.loadIndirectParentGroups = loadIndirectParentGroups;
      // Criteria settings are not checked and may be null; readers of CriteriaSettings must allow
      // for that.
      this.criteriaSettings = criteriaSettings;
    }

    #endregion

    #region Public members

    /// <summary>
    /// Gets membership list view data provider context.
    /// </summary>
    public MembershipListViewDataProviderContext DataProviderContext
    {
      get { return dataProviderContext; }
    }

    /// <summary>
    /// Gets directory object which parent groups will be loaded.
    /// </summary>
    public IDirectoryObject AdmObject
    {
      get { return admObject; }
    }

    /// <summary>
    /// Gets true if indirect membership should be loaded.
    /// </summary>
    public bool LoadIndirectParentGroups
    {
      get { return loadIndirectParentGroups; }
    }

    /// <summary>
    /// Gets criteria search settings.
    /// </summary>
    public CriteriaSettingsDto CriteriaSettings
    {
      get { return criteriaSettings; }
    }

    #endregion

    #region Fields

    /// <summary>
    /// All fields are readonly, so one instance describes a single fetch and cannot be retargeted
    /// to another object or search after it is built.
    /// </summary>
    private readonly MembershipListViewDataProviderContext dataProviderContext;
    private readonly IDirectoryObject admObject;
    private readonly bool loadIndirectParentGroups;
    private readonly CriteriaSettingsDto criteriaSettings;

    #endregion
  }
}
