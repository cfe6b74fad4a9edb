/*
 * Builds and caches, per request, what the web application knows about the signed-in user: the
 * bound directory user object, its path, favorites, password self-service info and UI settings.
 * GetCurrentUserInfo first looks in the request items, then takes the user path from session or
 * resolves it from the account name, binds the user object and stores the new instance in the
 * request items. When the path had to be resolved and the object was bound, a GUID-based path is
 * put into session so later requests skip resolution. UI settings live in session too, and a
 * one-time static event subscription clears both session entries when the current user changes.
 */
using System;
using System.DirectoryServices;
using System.Web;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Favorites;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
  /// <summary>
  /// Provides methods to obtain information about the current user.
  /// </summary>
  public sealed class AuthenticatedUserInfo : ICollectableValue
  {
    /// <summary>
    /// Private key object for the request items, so no other code can read or overwrite this entry
    /// by accident.
    /// </summary>
    private static readonly object instanceKey = new object();

    private const string keyUISettings = "AuthUserInfo.UISettings";
    private const string keyCurrentUserPath = "AuthUserInfo.CurrentUserPath";

    /// <summary>
    /// Returned when binding a user whose domain is not managed; GetCurrentUserInfo turns it into
    /// IsUserFromUnmanagedDomain instead of an error.
    /// </summary>
    private const int E_ADS_INVALID_DOMAIN_OBJECT = unchecked((int)0x80005001);

    /// <summary>
    /// Lock object for the one-time subscription done in EnsureChangeCurrentUserSubscribed.
    /// </summary>
    private static readonly object changeCurrentUserSubscriptionSyncRoot = new object();

    private IAdmUser admObject;
    private BoundDirectoryObjectInfo directoryObjectInfo;
    private FavoritesAccessor favoritesAccessor;
    private bool isUserFromUnmanagedDomain;
    private AdsPath adsPath;
    private PssUserInfo pssUserInfo;

    /// <summary>
    /// Static, so the subscription is shared by all requests in the application domain.
    /// </summary>
    private static bool isChangeCurrentUserSubscribed;

    /// <summary>
    /// Used when the user object was bound; the path is read from the object itself.
    /// </summary>
    private AuthenticatedUserInfo(IAdmUser admObject)
    {
      this.admObject = admObject;
      adsPath = new AdsPath(admObject.ADsPath);
    }

    /// <summary>
    /// Used when no object could be bound, so AdmObject stays null and the lazy members and
    /// settings methods fall back to defaults or null.
    /// </summary>
    private AuthenticatedUserInfo(AdsPath adsPath, bool isUserFromUnmanagedDomain)
    {
      this.adsPath = adsPath;
      this.isUserFromUnmanagedDomain = isUserFromUnmanagedDomain;
    }

    public object GetCollectObject()
    {
      return this;
    }

    /// <summary>
    /// Returns user object.
    /// </summary>
    public IAdmUser AdmObject
    {
      get { return admObject; }
    }

    /// <summary>
    /// Returns user object info.
    /// </summary>
    public BoundDirectoryObjectInfo DirectoryObjectInfo
    {
      get
      {
        // Stays null while admObject is null; the check then runs again on every access.
        if (directoryObjectInfo == null && admObject != null)
        {
          directoryObjectInfo = new BoundDirectoryObjectInfo((IAdmTop)admObject);
        }
        return directoryObjectInfo;
      }
    }

    public FavoritesAccessor FavoritesAccessor
    {
      get
      {
        // Created on first access and reused; AdmObject is passed as is and may be null.
        if (favoritesAccessor == null)
        {
          favoritesAccessor = new FavoritesAccessor(AdmObject);
        }
        return favoritesAccessor;
      }
    }

    /// <summary>
    /// <c>true</c> if the user is from unmanaged domain, <c>false</c> otherwise.
    /// </summary>
    public bool IsUserFromUnmanagedDomain
    {
      get { return isUserFromUnmanagedDomain; }
    }

    /// <summary>
    /// Returns <see cref="AdsPath">user's ads path</see>.
    /// </summary>
    public AdsPath AdsPath
    {
      get { return adsPath; }
    }

    /// <summary>
    /// Returns <see cref="PssUserInfo">user's password self service info</see>.
    /// </summary>
    public PssUserInfo PssUserInfo
    {
      get
      {
        // A null result is not cached, so for users without self-service access the ping in
        // CreatePssUserInfo runs again on each access.
        if (pssUserInfo == null)
        {
          pssUserInfo = CreatePssUserInfo();
        }
        return pssUserInfo;
      }
    }

    /// <summary>
    /// Null until the first check; the answer then holds for the life of this instance, which is
    /// one request.
    /// </summary>
    private bool? isServiceAdministrator;
    /// <summary>
    /// Checks <see cref="IAdmConfigurationSetSettings.AdministratorManager">Administrator Manager</see> pemissions
    /// <seealso cref="IAdministratorsManager.AmIAdministrator">AmIAdministrator</seealso>
    /// </summary>
    /// <param name="context">Application http context.</param>
    /// <returns>
    /// <see langword="true"/> if current user can administer service configurations, otherwise <see langword="false"/>.
    /// </returns>
    public bool IsServiceAdministrator(IHttpContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      if (!isServiceAdministrator.HasValue)
      {
        try
        {
          // Reads the configuration set settings from the nearest service and asks its
          // administrator manager whether the caller is an administrator.
          IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
          string path = service.Backend.GetConfigurationContainerPath("ConfigurationSetSettings");
          IAdmConfigurationSetSettings settings = AdmObjectFactory.GetObject<IAdmConfigurationSetSettings>(
            path, context, default(ADS_AUTHENTICATION_ENUM));
          isServiceAdministrator = settings.AdministratorManager.AmIAdministrator();
        }
        catch (COMException ex)
        {
          // These two codes are treated as the service being offline; the result becomes false and
          // is cached, while any other COM error propagates.
          if (ex.ErrorCode == ComHresult.FromWin32(8240) ||
            ex.ErrorCode == ComHresult.FromWin32(8202))
          {
            // Service is offline
            isServiceAdministrator = false;
          }
          else
          {
            throw;
          }
        }
      }
      return isServiceAdministrator.Value;
    }
    
    /// <summary>
    /// Returns <see cref="AuthenticatedUserInfo"/> instance for the current user.
    /// </summary>
    /// <param name="context">Http context.</param>
    /// <returns>
    /// <see cref="AuthenticatedUserInfo"/> instance for the current user.
    /// </returns>
    public static AuthenticatedUserInfo GetCurrentUserInfo(IHttpContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      // Repeated calls within the same request return the same instance without binding again.
      if (context.Items.Contains(instanceKey))
      {
        return (AuthenticatedUserInfo)context.Items[instanceKey];
      }

      if (!context.CurrentUser.IsAuthenticated)
      {
        throw new UnauthorizedAccessException();
      }

      // The flag becomes true only when no path was found in session and GetCurrentUserPath
      // resolved it; only in that case is a GUID path written back to session.
      bool fromSessionState = false;
      AdsPath userPath = GetCurrentUserPathFromSession(context);
      if (userPath == null)
      {
        userPath = GetCurrentUserPath(context);
        fromSessionState = true;
      }

      AuthenticatedUserInfo userInfo = GetCurrentUserInfo(userPath, context);
      if ((userInfo.AdmObject != null) && fromSessionState)
      {
        if (context.Session != null)
        {
          // To prevent use of NTLM tickets for another user
          byte[] guid = AdsiHelper.GetSinglePropertyValue<byte[]>(userInfo.AdmObject, "objectGuid");
          if (guid != null)
          {
            // The session path uses the object GUID on the same server, so later requests bind by
            // a fixed identifier rather than by account name.
            AdsPath guidPath = new AdsPath(
              "Adaxes", userInfo.AdsPath.Server, new Guid(guid));
            context.Session[keyCurrentUserPath] = guidPath;
          }
        }
      }

      // The handler is hooked up lazily on the first lookup that reaches this point.
      EnsureChangeCurrentUserSubscribed();
      return userInfo;
    }

    private static AdsPath GetCurrentUserPathFromSession(IHttpContext context)
    {
      if (context.Session != null)
      {
        return context.Session[keyCurrentUserPath] as AdsPath;
      }
      return null;
    }

    private static AdsPath GetCurrentUserPath(IHttpContext context)
    {
      try
      {
        // COMException derives from ExternalException, so COM failures during resolution also end
        // up as a FatalErrorException with the user-not-found message.
        return AccountNameResolver.Instance.ResolveAccountName(
          context.CurrentUser.Name, context.CurrentUser.Credential, context);
      }
      catch (ExternalException ex)
      {
        String message = ExceptionHelper.FormatMessage(
          Resources.Strings.UserNotFoundTemplate, context.CurrentUser.Name);
        throw new FatalErrorException(message, ex);
      }
    }

    private static AuthenticatedUserInfo GetCurrentUserInfo(
      AdsPath userPath, IHttpContext context
      )
    {
      IAdmUser admUser;
      bool isUserFromUnmanagedDomain = false;
      try
      {
        admUser = AdmObjectFactory.GetObject<IAdmUser>(
          userPath, context, default(ADS_AUTHENTICATION_ENUM));
      }
      catch (COMException ex)
      {
        // Offline service yields a null user with the flag false; an unmanaged domain yields a
        // null user with the flag true; anything else is rethrown.
        if (ex.ErrorCode == ComHresult.FromWin32(8240) ||
          ex.ErrorCode == ComHresult.FromWin32(8202))
        {
          // Service is offline
          admUser = null;
        }
        else if (ex.ErrorCode == E_ADS_INVALID_DOMAIN_OBJECT)
        {
          admUser = null;
          isUserFromUnmanagedDomain = true;
        }
        else
        {
          throw;
        }
      }

      AuthenticatedUserInfo userInfo;
      if (admUser != null)
      {
        userInfo = new AuthenticatedUserInfo(admUser);
      }
      else
      {
        userInfo = new AuthenticatedUserInfo(userPath, isUserFromUnmanagedDomain);
      }
      // The public overload checks Contains before calling here, so the key is added at most once
      // per request.
      context.Items.Add(instanceKey, userInfo);
      return userInfo;
    }

    /// <summary>
    /// Loads <see cref="UserUISettings"/> instance for the current user from session state (if it is enabled) or
    /// from the database and saves it into the session.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public UserUISettings LoadUserSettings(IHttpContext context)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      // Session must be available here; settings found in session are returned without touching
      // the directory.
      if (context.Session.Contains(keyUISettings))
      {
        return (UserUISettings)context.Session[keyUISettings];
      }

      UserUISettings settings;
      if (AdmObject == null)
      {
        // Users without a bound object get default settings, which are still cached in session
        // below.
        settings = new UserUISettings();
      }
      else
      {
        settings = UserUISettings.LoadUserSettings(admObject, context);
      }
      context.Session[keyUISettings] = settings;
      return settings;
    }

    public void SaveUISettings(UserUISettings uiSettings, IHttpContext context)
    {
      if (uiSettings == null)
      {
        throw new ArgumentNullException("uiSettings");
      }
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      // Session is updated first, so an unbound user's changes last only for the session and are
      // never written to the directory.
      context.Session[keyUISettings] = uiSettings;
      if (AdmObject == null)
      {
        return;
      }
      UserUISettings.SaveUserSettings(admObject, uiSettings, context);
    }

    private PssUserInfo CreatePssUserInfo()
    {
      if (admObject == null)
      {
        return null;
      }

      IAdmPasswordSelfServiceOps pssObject = admObject as IAdmPasswordSelfServiceOps;
      if (pssObject == null)
      {
        return null;
      }

      try
      {
        // Probes whether self-service operations are usable for this user; any exception leads to
        // null, which the PssUserInfo property treats as no self-service info.
        pssObject.PingPasswordSelfServiceOps();
      }
      catch (Exception)
      {
        return null;
      }

      return new PssUserInfo(pssObject);
    }

    #region Change Current User handling

    private static void EnsureChangeCurrentUserSubscribed()
    {
      // Double-checked locking: the unlocked test avoids the lock on most calls, and the test
      // inside the lock keeps two threads from both adding the handler.
      if (!isChangeCurrentUserSubscribed)
      {
        lock (changeCurrentUserSubscriptionSyncRoot)
        {
          if (!isChangeCurrentUserSubscribed)
          {
            AuthenticationUtils.ChangeCurrentUser += AuthenticationUtils_ChangeCurrentUser;
            isChangeCurrentUserSubscribed = true;
          }
        }
      }
    }

    private static void AuthenticationUtils_ChangeCurrentUser(
      object sender, ChangeCurrentUserEventArgs e
      )
    {
      // Removing both keys makes the next GetCurrentUserInfo resolve the account name again and
      // LoadUserSettings reload from the directory.
      if (e.Context.Session != null)
      {
        e.Context.Session.Remove(keyUISettings);
        e.Context.Session.Remove(keyCurrentUserPath);
      }
    }

    #endregion
  }
}
