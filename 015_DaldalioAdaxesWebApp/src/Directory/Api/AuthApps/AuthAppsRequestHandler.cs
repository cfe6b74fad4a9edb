using MediatR;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps
{
    /// <summary>
    /// Handles Authenticator App requests.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<GetAuthAppsActivationsRequest, AuthAppActivationDto[]>))]
    [ServiceRegistration(typeof(IRequestHandler<GetActivateAuthAppsParametersRequest, AuthAppActivationParamsDto>))]
    [ServiceRegistration(typeof(IRequestHandler<PreCheckAuthAppActivationCodeRequest, bool>))]
    [ServiceRegistration(typeof(IRequestHandler<ActivateAuthApplicationRequest, OperationResult>))]
    public class AuthAppsRequestHandler : DirectoryObjectRequestHandlerBase, IRequestHandler<GetAuthAppsActivationsRequest, AuthAppActivationDto[]>,
        IRequestHandler<GetActivateAuthAppsParametersRequest, AuthAppActivationParamsDto>,
        IRequestHandler<PreCheckAuthAppActivationCodeRequest, bool>,
        IRequestHandler<ActivateAuthApplicationRequest, OperationResult>
    {
        private readonly IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;
        private readonly IAuthenticatedUserInfoProvider authUserInfoProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthAppsRequestHandler"/> class.
        /// </summary>
        /// <param name="context">The context to use.</param>
        /// <param name="configurationAvailabilityChecker">The configuration availability checker.</param>
        /// <param name="authUserInfoProvider">The authenticated user information provider.</param>
        public AuthAppsRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker,
            IAuthenticatedUserInfoProvider authUserInfoProvider)
            : base(context)
        {
            this.configurationAvailabilityChecker = configurationAvailabilityChecker;
            this.authUserInfoProvider = authUserInfoProvider;
        }

        /// <summary>
        /// Gets activations of Authenticator App (TOTP) for the specified directory object.
        /// </summary>
        /// <param name="request">The request containing parameters.</param>
        /// <param name="cancellationToken">The cancellation token to monitor for cancellation requests. The default value must be used.</param>
        /// <returns>List of application activations.</returns>
        public async Task<AuthAppActivationDto[]> Handle(GetAuthAppsActivationsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IDirectoryObject obj = await GetDirectoryObjectAsync(request.ObjectKey);
            IAuthApplicationsOps ops = obj.As<IAuthApplicationsOps>();

            AuthAppActivationDto[] applications = ops.GetActivatedApps();
            // Activations are sorted by app before filtering, so the filtered result keeps the
            // same order.
            Array.Sort(applications, (x, y) => x.App.CompareTo(y.App));

            // With UsedOnly, only activations for apps used by common sign-in, an applicable web
            // interface configuration or a password self-service enrollment are kept; if none are
            // used the result is empty.
            if (request.UsedOnly)
            {
                List<AuthApplication> usedApps = await GetUsedAuthApps(obj);
                applications = applications.Where(x => usedApps.Contains(x.App)).ToArray();
            }

            return applications;
        }

        /// <summary>
        /// Gets parameters required for Authenticator Apps activation.
        /// </summary>
        /// <param name="request">The request containing parameters.</param>
        /// <param name="cancellationToken">The cancellation token to monitor for cancellation requests. The default value must be used.</param>
        /// <returns>Parameters required for activation.</returns>
        public async Task<AuthAppActivationParamsDto> Handle(GetActivateAuthAppsParametersRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IDirectoryObject obj = await GetDirectoryObjectAsync(request.ObjectKey);
            IAuthApplicationsOps ops = obj.As<IAuthApplicationsOps>();

            return ops.GenerateActivationParams();
        }

        /// <summary>
        /// Performs a pre-check for Authenicator Apps activation code.
        /// </summary>
        /// <param name="request">The request containing parameters.</param>
        /// <param name="cancellationToken">The cancellation token to monitor for cancellation requests. The default value must be used.</param>
        /// <returns>A value indicating whether the specified activation code is valid.</returns>
        public async Task<bool> Handle(PreCheckAuthAppActivationCodeRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IDirectoryObject obj = await GetDirectoryObjectAsync(request.ObjectKey);
            IAuthApplicationsOps ops = obj.As<IAuthApplicationsOps>();

            // This only tests the key and code pair and returns whether it is valid; activation
            // itself is done by the ActivateAuthApplicationRequest handler.
            return ops.PreCheckSecretKey(
                request.SecretKey,
                request.VerificationCode);
        }

        /// <summary>
        /// Activates Authenticator App (TOTP) for the specified directory object.
        /// </summary>
        /// <param name="request">The request containing parameters.</param>
        /// <param name="cancellationToken">The cancellation token to monitor for cancellation requests. The default value must be used.</param>
        /// <returns>Operation result.</returns>
        public async Task<OperationResult> Handle(ActivateAuthApplicationRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IDirectoryObject obj = await GetDirectoryObjectAsync(request.ObjectKey);
            IAuthApplicationsOps ops = obj.As<IAuthApplicationsOps>();

            return await ops.ActivateApplication(request.App, request.SecretKey, request.VerificationCode);
        }

        /// <summary>
        /// Collects the authenticator apps that the account actually relies on, from common
        /// sign-in, each web interface configuration available to the account, and its password
        /// self-service enrollment.
        /// </summary>
        private async Task<List<AuthApplication>> GetUsedAuthApps(IDirectoryObject obj)
        {
            List<AuthApplication> apps = new List<AuthApplication>();

            IWebInterfaceConfigurationDirectoryContainer configContainer =
                await Context.DirectoryObjectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(
                    Models.WellKnownDirectoryObject.WebUIConfigurationContainer);

            ICommonSignInConfigurationDirectoryObject commonSignInObj = configContainer.GetCommonSignInConfiguration();
            var commonSignIn = commonSignInObj.GetConfiguration(new string[] { "enabled", "autoLogon" }, false);

            var autoLogon = commonSignIn.AutoLogon;
            // Enabled is nullable here, so only an explicit true counts; the TOTP app is taken
            // only when auto logon is off (form sign-in), the logon type that carries TOTP settings.
            if (commonSignIn.Enabled==true &&
                autoLogon.LogonType == Models.WebApp.WebInterfaceConfiguration.SignIn.AutoLogonType.Disabled &&
                autoLogon.TotpSettings.Enabled)
            {
                // TotpApplication is assumed to be set whenever TOTP is enabled for
                // single-application logon; the null-forgiving Value throws otherwise.
                apps.Add((AuthApplication)autoLogon.TotpSettings.TotpApplication!.Value);
            }

            AccountInfo? accessControlUserAccount = null;
            bool accessControlUserLoaded = false;

            // Configurations are read with their referenced objects, which the access control
            // check below needs.
            var configurations = configContainer.GetWebInterfaceConfigurationsDto(
                new string[] { "enabled", "accessControlForUsers", "useCommonSignInSettings", "autoLogon" }, true);
            foreach (var config in configurations)
            {
                // Only enabled configurations (a null Enabled counts as enabled) with their own
                // sign-in settings are checked; those using common settings were already covered
                // by the common sign-in check above.
                if (config.Enabled != false && config.UseCommonSignInSettings != true)
                {
                    if (config.AccessControlForUsers != null)
                    {
                        // The account is loaded at most once per call and only when some
                        // configuration restricts access; a null result is cached as well, so a
                        // missing objectSid isn't fetched again.
                        if (!accessControlUserLoaded)
                        {
                            accessControlUserAccount = await GetAccountInfo(obj);
                            accessControlUserLoaded = true;
                        }

                        var settings = new SettingsWithReferencedObjects<Models.WebApp.WebInterfaceConfiguration.Common.AccessControlSettingsDto>(config.AccessControlForUsers, config.ReferencedObjects);
                        if (accessControlUserAccount == null || !configurationAvailabilityChecker.IsAvailableForUser(accessControlUserAccount, settings))
                        {
                            // Skip this configuration when the account can't be resolved or the
                            // configuration's access control doesn't cover it, so its sign-in
                            // settings add no apps.
                            continue;
                        }
                    }

                    if (config.AutoLogon != null &&
                        config.AutoLogon.LogonType == Models.WebApp.WebInterfaceConfiguration.SignIn.AutoLogonType.Disabled &&
                        config.AutoLogon.TotpSettings.Enabled)
                    {
                        apps.Add((AuthApplication)config.AutoLogon.TotpSettings.TotpApplication!.Value);
                    }
                }
            }

            IPasswordSelfServiceOps ops = obj.As<IPasswordSelfServiceOps>();
            // The user-level self-service policy takes precedence; the global policy is consulted
            // only when no user-level enrollment parameters exist.
            var enrollmentParams = ops.GetEnrollmentParams(Interop.Adsi.PasswordSelfService.ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT) ??
                ops.GetEnrollmentParams(Interop.Adsi.PasswordSelfService.ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE);
            if (enrollmentParams?.AuthApp != null && enrollmentParams.AuthApp.IsEnrolled)
            {
                apps.Add(enrollmentParams.AuthApp.Application);
            }

            // The list can hold the same app more than once, for example when several
            // configurations name it; callers only test membership, so duplicates are harmless.
            return apps;
        }

        /// <summary>
        /// Builds the account identity used to evaluate access control, or returns null if the
        /// object has no objectSid.
        /// </summary>
        private async Task<AccountInfo?> GetAccountInfo(IDirectoryObject obj)
        {
            Guid objectGuid = obj.GetObjectGuid();
            AuthenticatedUserAccountInfo authUserInfo = authUserInfoProvider.GetAuthUserInfo();

            // When the target object is the signed-in user, the authenticated user's info is
            // reused instead of reading objectSid and tokenGroups from the directory.
            if (authUserInfo.ObjectGuid.HasValue && objectGuid.Equals(authUserInfo.ObjectGuid.Value))
            {
                return authUserInfo;
            }

            DirectoryPropertyCollection properties = await obj.GetPropertiesAsync(new string[] { "objectSid", "tokenGroups" });
            if (!properties.TryGetFirstValue<string>("objectSid", out string objectSid))
            {
                // Without an objectSid no account info can be built; the caller then treats the
                // object as outside every access-controlled configuration.
                return null;
            }

            HashSet<Sid> sids;
            // A missing tokenGroups value yields an empty group set, so only rules that match the
            // account's own SID can apply.
            if (properties.TryGetValue("tokenGroups", out object[] values))
            {
                sids = values.Select(x => new Sid((string)x)).ToHashSet();
            }
            else
            {
                sids = new HashSet<Sid>();
            }

            return new AccountInfo(new Sid(objectSid), obj.GetObjectDN(), objectGuid, sids);
        }
    }
}
