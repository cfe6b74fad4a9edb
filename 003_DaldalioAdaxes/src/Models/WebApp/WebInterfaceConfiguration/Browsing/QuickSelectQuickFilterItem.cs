namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
  /// <summary>
  /// Mirrors WI_QUICKSELECTQUICKFILTERITEM_ENUM
  /// </summary>
  public enum QuickSelectQuickFilterItem 
  {
    Users = 0,
    Groups,
    Contacts,
    Computers,
    OUs,
    EnabledUsers,
    DisabledUsers,
    LockedUsers,
    ExpiredUserAccounts,
    ExpiredUserPasswords,
    SecurityGroups,
    DistributionGroups
  }
}
