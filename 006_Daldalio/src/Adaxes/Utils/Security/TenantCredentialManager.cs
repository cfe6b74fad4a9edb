/*
 * Singleton credential manager for Microsoft 365 tenant access, rooted at the cloud services
 * container and opting in to credential update notifications. Each credential change also resets
 * the shared tenant cache.
 */
using System;
using System.Linq;
using System.Net;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.Utils.Security
{
  /// <summary>
  /// Manages credentials that are used for Office 365 directory access.
  /// </summary>
  internal class TenantCredentialManager : DirectoryPropertyDependentCredentialManager
  {
    #region Properties & Overrides

    protected override string Name
    {
      get { return "O365TenantCredentialManager"; }
    }

    protected override bool HandleCredentialUpdateNotifications
    {
      get { return true; }
    }

    /// <summary>
    /// Each callback runs the base handling first and then resets the tenant cache, so cached
    /// tenant data does not outlive a credential change.
    /// </summary>
    protected override void OnCredentialAdded(Guid key, NetworkCredential newCredential)
    {
      base.OnCredentialAdded(key, newCredential);
      M365TenantManager.Instance.Cache.Reset();
    }

    protected override void OnCredentialChanged(Guid key, NetworkCredential newCredential)
    {
      base.OnCredentialChanged(key, newCredential);
      M365TenantManager.Instance.Cache.Reset();
    }

    protected override void OnCredentialDeleted(Guid key)
    {
      base.OnCredentialDeleted(key);
      M365TenantManager.Instance.Cache.Reset();
    }

    protected override AdsPath BaseContainerPath
    {
      get { return BackendInfo.GetContainerPath("CloudServicesO365"); }
    }

    protected override string PropertyName
    {
      get { return "adm-LocalDataStorageId"; }
    }

    #endregion

    #region Static

    private static readonly TenantCredentialManager instance = new TenantCredentialManager();

    public static TenantCredentialManager Instance => instance;

    /// <summary>
    /// Looks up the first cached credential key, if any, and discards the lookup result. When no
    /// key is cached, FirstOrDefault yields Guid.Empty and nothing is called.
    /// </summary>
    public void EnsureCacheIsUpToDate()
    {
      Guid id = CachedCredentialKeys.FirstOrDefault();
      if (id != Guid.Empty)
      {
        TryGetCredentialItem(id, out _);
      }
    }
    #endregion
  }
}
