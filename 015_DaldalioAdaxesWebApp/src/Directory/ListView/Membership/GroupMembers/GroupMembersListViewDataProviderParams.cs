using System;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership.GroupMembers
{
  /// <summary>
  /// Defines group members list view data provider parameters.
  /// </summary>
  public class GroupMembersListViewDataProviderParams : ListViewDataProviderParams
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of <see cref="GroupMembersListViewDataProviderParams"/>.
    /// </summary>
    /// <param name="group"><see cref="DirectoryObjectKey"/> which members will be displayed.</param>
    /// <param name="indirectMembers">True if indirect members should be displayed.</param>
    /// <param name="criteriaSettings">Criteria search settings.</param>
    /// 
    /// <exception cref="ArgumentNullException">If <paramref name="group"/> is null.</exception>
    public GroupMembersListViewDataProviderParams(
      DirectoryObjectKey group,
      bool indirectMembers,
      CriteriaSettingsDto criteriaSettings)
    {
      // Only the group key is required; the indirect flag has a default and the criteria settings
      // may be null, meaning no criteria filter is applied.
      if (group == null)
        throw new ArgumentNullException("group");

      this.group = group;
      this.indirectMembers = indirectMembers;
      // Stored without a copy, so later changes to the passed settings object show through
      // CriteriaSettings.
      this.criteriaSettings = criteriaSettings;
    }

    #endregion

    #region Public members

    /// <summary>
    /// Gets group <see cref="DirectoryObjectKey"/> which members will be displayed.
    /// </summary>
    public DirectoryObjectKey Group
    {
      // Never null, because the constructor rejects a null group.
      get { return group; }
    }

    /// <summary>
    /// Gets true if indirect members should be displayed.
    /// </summary>
    public bool IndirectMembers
    {
      get { return indirectMembers; }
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
    /// Unlike the parent groups params, which expose settable properties, these values are fixed at
    /// construction and cannot change afterwards.
    /// </summary>
    private readonly DirectoryObjectKey group;
    private readonly bool indirectMembers;
    private readonly CriteriaSettingsDto criteriaSettings;

    #endregion

    /// <summary>
    /// Defines data provider identifier.
    /// </summary>
    public const string TypeName = "GroupMembers";
  }
}
