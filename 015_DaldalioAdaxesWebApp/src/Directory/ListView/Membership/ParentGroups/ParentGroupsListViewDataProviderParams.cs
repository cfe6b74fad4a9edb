using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership.ParentGroups
{
  /// <summary>
  /// Defines parent groups list view data provider parameters.
  /// </summary>
  public class ParentGroupsListViewDataProviderParams : ListViewDataProviderParams
  {
    #region Constants

    /// <summary>
    /// Defines data provider identifier.
    /// </summary>
    public const string TypeName = "ParentGroups";

    #endregion

    #region Public members

    /// <summary>
    /// Gets or sets <see cref="DirectoryObjectKey"/> of the object which parent groups will be displayed.
    /// </summary>
    public DirectoryObjectKey DirectoryObject { get; set; }

    /// <summary>
    /// Gets or sets true if membership parent groups should be indirect.
    /// </summary>
    public bool IndirectMembership { get; set; }

    /// <summary>
    /// Gets or sets criteria search settings.
    /// </summary>
    public CriteriaSettingsDto CriteriaSettings { get; set; }

    #endregion
  }
}
