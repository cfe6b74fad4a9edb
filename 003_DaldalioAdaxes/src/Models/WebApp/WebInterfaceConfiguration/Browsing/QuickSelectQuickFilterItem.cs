/*
 * Quick select filter items numbered from 0: implicit values run from Users at 0 to
 * DistributionGroups at 11, and explicit values continue from 12 to 25.
 */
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
    DistributionGroups,
    /// <summary>
    /// Explicit from here on; 12 equals the next implicit value, so the numbering stays unbroken.
    /// </summary>
    Containers = 12,
    PrinterQueues = 13,
    YourManagedObjects = 14,
    Type = 15,
    Path = 16,
    ModifyDate = 17,
    IsMembershipUpdateInProgress = 18,
    LockoutDetected = 19,
    IsRecentlyCreated = 20,
    IsRecentlyDeleted = 21,
    IsRecentlyModified = 22,
    PasswordMustBeChanged = 23,
    VirtualColumnVisibility = 24,
    VirtualColumnGuest = 25
  }
}
