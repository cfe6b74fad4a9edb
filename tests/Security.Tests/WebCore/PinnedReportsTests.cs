/*
 * Runs PinnedReportRequestHandler against interface fakes built on DispatchProxy and checks that a
 * user whom the pinned-reports service cannot resolve gets an empty array instead of an exception.
 * Fake.Of wraps a delegate that receives every call's MethodInfo and arguments. The test wires
 * host settings, object provider, report root and user info together by matching member names.
 * Each fake answers only the members it names and returns null or a default for all the others.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Reports.Api;
using Daldalio.Adaxes.Web.Core.Reports.Api.Pinned;
using Xunit;

namespace Security.Tests.WebCore
{
    /// <summary>
    /// The web app's pinned reports, read through 014's handler that its
    /// controllers send the request to.
    /// </summary>
    public class PinnedReportsTests
    {
        [Fact]
        public async Task PinnedReports_UserOutsideManagedDomains_GetsEmptyList()
        {
            // Property getters reach the proxy as methods named get_ plus the property name, which
            // is why the match is on the getter name.
            var reportsSettings = Fake.Of<IConfigurationRestrictorReportsSettings>((m, _) =>
                m.Name == "get_PinningOfReportsEnabled" ? true : null);
            var hostSettings = Fake.Of<IHostAppOperationsSettings>((m, _) =>
                m.Name == "get_ReportsSettings" ? reportsSettings : null);
            // The service cannot resolve a user outside the managed domains as a directory object.
            var pinnedOps = Fake.Of<IPinnedReportsOps>((m, _) =>
                Task.FromException<PinnedReportDto[]>(new InvalidOperationException("Cannot get the current user.")));
            // Every method named As returns the pinned ops fake, whatever its type argument, and
            // the provider below returns this root for every well-known object it is asked for.
            var reportRoot = Fake.Of<IDirectoryObject>((m, _) => m.Name == "As" ? pinnedOps : null);
            var objectProvider = Fake.Of<IDirectoryObjectProvider>((m, _) =>
                m.Name == "GetWellKnownObject" ? reportRoot : null);
            // Sid wraps SecurityIdentifier, which this platform cannot build; the handler never reads
            // the SID, so an empty one stands in for it.
            var sid = (Sid)RuntimeHelpers.GetUninitializedObject(typeof(Sid));
            var userInfo = new AuthenticatedUserAccountInfo(sid, new HashSet<Sid>(), "jdoe", "EXTERNAL", false);
            var authUserProvider = Fake.Of<IAuthenticatedUserInfoProvider>((m, _) =>
                m.Name == "GetAuthUserInfo" ? userInfo : null);
            var handler = new PinnedReportRequestHandler(
                new ReportRequestHandlerContext(hostSettings, objectProvider, Fake.Of<IResourceProvider>((m, _) => null)),
                authUserProvider);

            // The ops fake returns a faulted task, so getting an empty array here means the
            // handler absorbed that InvalidOperationException.
            PinnedReportDto[] pinned = await handler.Handle(new GetEmptyRequest<PinnedReportDto[]>(), CancellationToken.None);

            Assert.Empty(pinned);
        }

        /// <summary>
        /// DispatchProxy builds the instance itself through a parameterless constructor, so the
        /// delegate is set only after creation.
        /// </summary>
        public class Fake : DispatchProxy
        {
            /// <summary>
            /// Returns null by default, so a proxy still works before Of assigns its delegate.
            /// </summary>
            private Func<MethodInfo, object?[]?, object?> handler = (_, _) => null;

            public static T Of<T>(Func<MethodInfo, object?[]?, object?> handler)
            {
                // Create returns the proxy typed as T, and the cast through object reaches the
                // Fake behind it so the delegate can be stored.
                T proxy = Create<T, Fake>();
                ((Fake)(object)proxy!).handler = handler;
                return proxy;
            }

            protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
            {
                object? result = handler(targetMethod!, args);
                // A null result cannot be turned into a value-type return such as bool, so that
                // type's default is created instead; void is left out because it has no instance.
                if (result == null && targetMethod!.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void))
                {
                    return Activator.CreateInstance(targetMethod.ReturnType);
                }

                return result;
            }
        }
    }
}
