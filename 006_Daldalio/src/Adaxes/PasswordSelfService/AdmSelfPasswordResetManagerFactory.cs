/*
 * Creates password self-service reset managers for a named user and keeps registered ones under a
 * random hex cookie until they sit idle too long. There are two paths. CreateManager and
 * CreateManagerEx build a manager and register it in one step. CreateAsync builds an unregistered
 * manager that must pass the captcha checks, and RegisterAsync then stores it, after which
 * GetAsync, RenewAsync and Unregister work on the stored entry. Each holder keeps its expiry as
 * file-time ticks updated through Interlocked, and its NotifyRemove disposes the manager it holds.
 * A failed CreateAsync is reported to the brute-force protector and may be answered with a fresh
 * captcha puzzle.
 */
namespace Daldalio.Adaxes.PasswordSelfService;

using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.PasswordSelfService.Reset;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Remoting;
using Interop = Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Task = System.Threading.Tasks.Task;

public class AdmSelfPasswordResetManagerFactory : MarshalByRefObjectBase,
        IAdmSelfPasswordResetManagerFactory3, IRemoteObjectProvider<IAdmSelfPasswordResetManagerFactory>, IPssResetManagerFactory
{
    /// <summary>
    /// Single shared instance, returned by GetInstance and by the remoting provider interface.
    /// </summary>
    static private readonly AdmSelfPasswordResetManagerFactory instance =
        new AdmSelfPasswordResetManagerFactory();

    /// <summary>
    /// Keyed by each holder's Key, which is the cookie. It is not readonly because Dispose sets it
    /// to null.
    /// </summary>
    TempItemContainer<PssManagerHolder> registeredManagers;

    /// <summary>
    /// Number of random bytes in a cookie or registration id; the same value is also passed to
    /// CaptchaManager.Create.
    /// </summary>
    private const int cookieLength = 20;

    private readonly IAuthConfigurationProviderFactory configProviderFactory =
        new AuthConfigurationProviderFactory();

    /// <summary>
    /// Read from configuration once, when the instance is built, so later configuration changes do
    /// not reach this instance.
    /// </summary>
    private readonly TimeSpan idlePeriod = TimeSpan.FromMinutes(
        PasswordSelfServiceConfig.Current.ResetPasswordIdleTimeMinutes);

    private class PssManagerHolder : ITempItemHolder, ITempItemOnRemove
    {
        readonly string key;
        readonly AdmSelfPasswordResetManager manager;
        /// <summary>
        /// Kept as a long file time so that Renew and ExpiresAt can write and read it atomically
        /// with Interlocked.
        /// </summary>
        long expiresAt;

        public PssManagerHolder(string key, AdmSelfPasswordResetManager manager, TimeSpan idlePeriod)
        {
            this.key = key;
            this.manager = manager;
            // Starts the expiry one idle period from now; for example, a 15-minute period set at
            // 10:00 expires at 10:15.
            this.expiresAt = (DateTime.Now + idlePeriod).ToFileTime();
        }

        public bool IsExpired
        {
            get
            {
                // Both sides are local times, because ExpiresAt converts the stored file time back
                // with FromFileTime.
                return ExpiresAt < DateTime.Now;
            }
        }

        public string Key
        {
            get
            {
                return key;
            }
        }

        /// <summary>
        /// Disposes the held manager, so a manager handed out earlier must not be used after its
        /// entry has been removed.
        /// </summary>
        public void NotifyRemove()
        {
            manager.Dispose();
        }

        public DateTime ExpiresAt
        {
            get
            {
                return DateTime.FromFileTime(Interlocked.Read(ref expiresAt));
            }
        }

        public AdmSelfPasswordResetManager Manager
        {
            get
            {
                return manager;
            }
        }

        /// <summary>
        /// Sliding expiry: each call pushes the expiry one full idle period past the current time,
        /// not past the old expiry.
        /// </summary>
        public void Renew(TimeSpan idlePeriod)
        {
            long expires = (DateTime.Now + idlePeriod).ToFileTime();
            Interlocked.Exchange(ref expiresAt, expires);
        }
    }

    public AdmSelfPasswordResetManagerFactory()
    {
        // The container is given half the idle period, worked out in ticks so that odd durations
        // are not rounded; a 20-minute idle period gives 10 minutes.
        registeredManagers = new TempItemContainer<PssManagerHolder>(TimeSpan.FromTicks(idlePeriod.Ticks / 2));
    }

    public Interop.IAdmSelfPasswordResetManager CreateManager(string userNameArg,
        string uiHostnameArg, out string cookieArg)
    {
        // Same as CreateManagerEx with no default domain and no username properties.
        return CreateManagerEx(userNameArg, null, null, uiHostnameArg, out cookieArg);
    }

    public Interop.IAdmSelfPasswordResetManager GetManager(string cookieArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(cookieArg, "cookieArg");
        // A cookie that was never issued, has been released or has been removed after expiry
        // throws CookieExpired at once; GetAsync adds a delay first.
        if (!registeredManagers.TryGet(cookieArg, out PssManagerHolder holder))
        {
            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.CookieExpired,
                PasswordSelfServiceStrings.SelfPwdResetSessionExpired);
        }

        return holder.Manager;
    }

    public Interop.IAdmSelfPasswordResetManager CreateManagerEx(string userNameArg, string defaultDomainArg,
        string[] usernamePropertiesArg, string uiHostnameArg, out string cookieArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(userNameArg, "userNameArg");

        // Check the manager cache limit
        if (registeredManagers.Count > PasswordSelfServiceConfig.Current.ResetPasswordCacheMaxLimit)
        {
            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.ServiceBusy, Resources.Strings.ErrorServiceBusy);
        }

        // ThrowIfNotFound makes an unknown user fail during resolution instead of producing a
        // manager.
        var options = new ResolveUsernameOptions
        {
            DefaultDomain = defaultDomainArg,
            UsernameProperties = usernamePropertiesArg,
            ThrowIfNotFound = true
        };

        AdmSelfPasswordResetManager resetManager;
        try
        {
            resetManager = CreateManagerCore(userNameArg, options, uiHostnameArg);
        }
        catch (Adsi.Exceptions.UsernameIsAmbiguousException e)
        {
            // Only an ambiguous username is rewrapped, keeping its message; other failures
            // propagate unchanged.
            throw new SelfPasswordResetException(e.Message);
        }

        // The cookie is made and registered only after the manager exists, so a failed resolution
        // leaves nothing in the container.
        cookieArg = GenerateCookie();
        registeredManagers.Add(new PssManagerHolder(cookieArg, resetManager, idlePeriod));

        return resetManager;
    }

    public void PingIAdmSelfPasswordResetManagerFactory2()
    {
    }

    public void ReleaseManager(string cookieArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(cookieArg, "cookieArg");
        registeredManagers.Remove(cookieArg);
    }

    public void PingIAdmSelfPasswordResetManagerFactory3()
    {
    }

    IAdmSelfPasswordResetManagerFactory IRemoteObjectProvider<IAdmSelfPasswordResetManagerFactory>.GetInstance()
    {
        return GetInstance();
    }

    /// <summary>
    /// Builds a manager that is not registered. The caller passes it to RegisterAsync once the
    /// captcha checks have passed.
    /// </summary>
    public async Task<IPssResetManager> CreateAsync(CreatePssManagerParams createParams)
    {
        ExceptionHelper.ThrowIfNull(createParams, nameof(createParams));
        // Settings are looked up by application name, and the whole operation is refused with
        // PssDisabled when self password reset is off there.
        AuthConfigurationProvider configProvider = configProviderFactory.CreateByApplicationName(createParams.AppName);
        if (!configProvider.SelfPasswordResetEnabled)
        {
            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.PssDisabled);
        }

        ResolveUsernameOptions options = ResolveUsernameOptions.Create(configProvider.UsernameSettings);
        options.ThrowIfNotFound = true;

        // Starts as null so that both catch blocks can dispose whatever was created before the
        // failure.
        AdmSelfPasswordResetManager resetManager = null;
        try
        {
            resetManager = CreateManagerCore(createParams.Username, options, createParams.ClientHostName);

            if (createParams.CaptchaPuzzle != null)
            {
                await resetManager.VerifyCaptchaAsync(createParams.CaptchaPuzzle, createParams.CaptchaSolutions);
            }

            // Runs whether or not a puzzle was supplied, so a request without a puzzle is still
            // checked.
            resetManager.EnsureCaptchaIsVerified(createParams.EasierCaptcha);
            return resetManager;
        }
        catch (CaptchaInvalidOrMissingException)
        {
            // A captcha failure disposes the manager and rethrows without the brute-force delay
            // and without counting an invalid attempt.
            resetManager?.Dispose();
            throw;
        }
        catch (Exception)
        {
            resetManager?.Dispose();

            // Any other failure waits on the protector's delay before recording the invalid
            // attempt.
            await BruteForceProtector.Instance.Delay().ConfigureAwait(false);
            BruteForceProtector.Instance.NotifyInvalidAttempt();
            // When a puzzle was supplied, it is verified once more so that it counts as used, and
            // the original exception is rethrown without issuing a new puzzle.
            if (createParams.CaptchaPuzzle != null)
            {
                // captcha resolution is supposed to be spent for one attempt
                CaptchaManager.Instance.Verify(createParams.CaptchaPuzzle, createParams.CaptchaSolutions);
                throw;
            }

            BruteForceProtectionSettings protectionSetting = configProvider.BruteForceProtectionSettings;
            // Without a puzzle, and with captcha protection enabled in the settings, the original
            // error is replaced by a captcha exception carrying a new puzzle whose difficulty
            // comes from the protector.
            if (protectionSetting != null && protectionSetting.Enabled && protectionSetting.CaptchaEnabled)
            {
                throw new CaptchaInvalidOrMissingException(
                    CaptchaManager.Instance.Create(BruteForceProtector.Instance.GetCaptchaDifficulty(createParams.EasierCaptcha), cookieLength));
            }

            throw;
        }
    }

    /// <summary>
    /// Accepts only AdmSelfPasswordResetManager instances such as CreateAsync returns; any other
    /// implementation is rejected with ArgumentException.
    /// </summary>
    public Task<PssResetManagerRegistration> RegisterAsync(IPssResetManager manager)
    {
        ExceptionHelper.ThrowIfNull(manager, nameof(manager));
        if (manager is not AdmSelfPasswordResetManager resetManager)
        {
            throw new ArgumentException();
        }

        // Check the manager cache limit
        if (registeredManagers.Count > PasswordSelfServiceConfig.Current.ResetPasswordCacheMaxLimit)
        {
            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.ServiceBusy, Resources.Strings.ErrorServiceBusy);
        }

        // The captcha state is checked again with normal difficulty before the manager can be
        // stored.
        resetManager.EnsureCaptchaIsVerified(false);

        var id = GenerateCookie();
        var holder = new PssManagerHolder(id, resetManager, idlePeriod);
        registeredManagers.Add(holder);
        // The holder keeps local time, but the caller receives the expiry in UTC.
        return Task.FromResult(new PssResetManagerRegistration(id, holder.ExpiresAt.ToUniversalTime()));
    }

    /// <summary>
    /// An unknown id waits on the brute-force delay before failing, which slows down attempts to
    /// guess ids.
    /// </summary>
    public async Task<IPssResetManager> GetAsync(string id)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
        if (!registeredManagers.TryGet(id, out PssManagerHolder holder))
        {
            await BruteForceProtector.Instance.Delay().ConfigureAwait(false);
            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.CookieExpired,
                PasswordSelfServiceStrings.SelfPwdResetSessionExpired);
        }

        return holder.Manager;
    }

    /// <summary>
    /// Extends an entry by one idle period from now and returns the new expiry in UTC; unknown ids
    /// get the same delay as GetAsync.
    /// </summary>
    public async Task<DateTime> RenewAsync(string id)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
        if (!registeredManagers.TryGet(id, out PssManagerHolder holder))
        {
            await BruteForceProtector.Instance.Delay().ConfigureAwait(false);
            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.CookieExpired,
                PasswordSelfServiceStrings.SelfPwdResetSessionExpired);
        }

        holder.Renew(idlePeriod);
        return holder.ExpiresAt.ToUniversalTime();
    }

    public void Unregister(string id)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(id, nameof(id));
        ReleaseManager(id);
    }

    /// <summary>
    /// Issues a puzzle at normal, not easier, difficulty.
    /// </summary>
    public CaptchaPuzzle GetCaptchaPuzzle()
    {
        return CaptchaManager.Instance.Create(BruteForceProtector.Instance.GetCaptchaDifficulty(false), cookieLength);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returning null gives the remoted object an unlimited lifetime lease.
    /// </summary>
    public override object InitializeLifetimeService() { return null; }

    public static IAdmSelfPasswordResetManagerFactory GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Sets the container to null after disposing it, so a second Dispose does nothing; methods
    /// that use the container must not run after this.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing && registeredManagers != null)
        {
            registeredManagers.Dispose();
            registeredManagers = null;
        }
    }

    private AdmSelfPasswordResetManager CreateManagerCore(string username,
                                                          ResolveUsernameOptions resolveUsernameOptions,
                                                          string uiHostname)
    {
        var clientContextId = ClientContextIdHolder.Get(true);

        // The user is resolved with the given options before the manager is constructed, so
        // resolution errors surface from here.
        return new AdmSelfPasswordResetManager(
            ResolvedUsername.Resolve(username, resolveUsernameOptions),
            clientContextId.DnsHostName,
            uiHostname);
    }

    private static string GenerateCookie()
    {
        // Cookies come from the cryptographic random generator and are encoded as hex.
        return Transform.ToHexString(RandomNumberGenerator.GetBytes(cookieLength));
    }
}
