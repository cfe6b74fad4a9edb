/*
 * Answers two multifactor-authentication questions for the web layer: whether an MFA reset for
 * Microsoft 365 applies, and which TOTP authenticator apps are in use. It gets the answers by
 * calling a server query object obtained lazily from the Adaxes service. Each successful answer is
 * kept in a field, so later calls on the same instance skip the server call. Failures are traced,
 * normalized through AdsiConvert and rethrown, and nothing is cached for them.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.Directory.ResetMfa
{
    using System;
    using Core.Common;
    using Core.Directory.AuthApps;
    using Core.Directory.ResetMfa;
    using Core.Resources;
    using Core.Utils.DI;
    using Autofac;
    using Common;
    using Daldalio.Adaxes.Adsi;
    using IAdaxesService = Daldalio.Adaxes.Web.Core.Common.IAdaxesService;
    [ServiceRegistration(typeof(Core.Directory.ResetMfa.IResetMfaQueries))]
    public class ResetMfaQueries : BaseAdsiAdapter<IAdmMultifactorAuthenticationQueries>, Core.Directory.ResetMfa.IResetMfaQueries
    {
        /// <summary>
        /// Null means the question has not been answered yet. It is set only after a successful
        /// call, so a failed call is retried next time.
        /// </summary>
        private bool? isMfaResetForM365Applicable;
        private AuthApplication[] adsiApps;

        public ResetMfaQueries(Lazy<IAdaxesService> service, AdsiAdapterContext context)
            : base(GetAdaptee(service), context)
        {
        }

        public bool IsMfaResetForM365Applicable()
        {
            // Reading Adaptee here evaluates the lazy query object. A server whose object lacks
            // the second interface is treated as not applicable, and this false is worked out
            // again on each call rather than cached.
            var adapteeExt = this.Adaptee as IAdmMultifactorAuthenticationQueries2;

            if (adapteeExt == null)
            {
                return false;
            }

            // The cached answer is returned without tracing, so enter and exit traces appear only
            // for real server calls.
            if (isMfaResetForM365Applicable != null)
            {
                return (bool)isMfaResetForM365Applicable;
            }

            this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmMultifactorAuthenticationQueries2.IsMfaResetForM365Applicable");
            try
            {
                isMfaResetForM365Applicable = adapteeExt.IsMfaResetForM365Applicable();
                this.Context.Logger.Trace(
                    LogStrings.ExitMethodTemplate, "IAdmMultifactorAuthenticationQueries2.IsMfaResetForM365Applicable");
                return (bool)isMfaResetForM365Applicable;
            }
            catch (Exception e)
            {
                this.Context.Logger.Trace(
                    LogStrings.ExitMethodWithExceptionTemplate, "IAdmMultifactorAuthenticationQueries2.IsMfaResetForM365Applicable", e);
                throw this.Context.AdsiConvert.NormalizeException(e);
            }
        }

        public AuthApplication[] GetAdaxesUsedAuthApps()
        {
            if (adsiApps != null)
            {
                return adsiApps;
            }

            this.Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmMultifactorAuthenticationQueries.GetTotpApplications");

            try
            {
                // Each server app is converted to AuthApplication with an explicit cast. The
                // resulting array is cached and the same instance is returned on later calls, so
                // changing its elements changes what later callers see.
                adsiApps = Array.ConvertAll(this.Adaptee.GetTotpApplications(), app => (AuthApplication)app);

                this.Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmMultifactorAuthenticationQueries.GetTotpApplications");
                return adsiApps;
            }
            catch (Exception e)
            {
                this.Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmMultifactorAuthenticationQueries.GetTotpApplications", e);
                throw this.Context.AdsiConvert.NormalizeException(e);
            }
        }

        /// <summary>
        /// Nesting the Lazy wrappers defers both resolving the service and calling GetMfaQueries
        /// until the returned Lazy is first evaluated.
        /// </summary>
        private static Lazy<IAdmMultifactorAuthenticationQueries> GetAdaptee(Lazy<IAdaxesService> service)
        {
            return new Lazy<IAdmMultifactorAuthenticationQueries>(() => service.Value.GetMfaQueries());
        }
    }
}
