/*
 * The configuration object is tested over DispatchProxy fakes; Fake sends every interface call to
 * a handler. Here the handler records the parameters string given to ToJson, and the test checks
 * those parameters ask for referenced objects. Context builds the adapter context from fakes and
 * null-returning delegates.
 */
using System;
using System.Reflection;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using Xunit;

namespace Security.Tests.WebInfrastructure
{
    /// <summary>
    /// 013's configuration objects over a recording stand-in for the service's objects.
    /// </summary>
    public class ConfigurationObjectTests
    {
        /// <summary>
        /// Joins both interfaces so a single proxy can stand for an object that implements each.
        /// </summary>
        public interface ISignInConfigurationJson : IAdmCommonSignInConfiguration, IAdmConfigObjectJson
        {
        }

        [Fact]
        public void CommonSignInConfiguration_ReferencedObjectsAsked_AreAskedOfTheService()
        {
            string? parameters = null;
            var configuration = new CommonSignInConfigurationDirectoryObject(
                Fake.Create<ISignInConfigurationJson>((m, a) => { if (m.Name == "ToJson") parameters = (string?)a![0]; return "{}"; }),
                Context(), Fake.Create<IEmbeddedTranslationProvider>());

            // The second argument true should reach the parameters JSON that the wrapped object's
            // ToJson receives, as IncludeReferencedObjects.
            configuration.GetConfiguration(null, true);

            Assert.True(WebInterfaceConfigJsonParams.FromJson<WebInterfaceConfigJsonParams>(parameters!).IncludeReferencedObjects);
        }

        private static AdmTopAdapterContext Context()
        {
            return new AdmTopAdapterContext(Fake.Create<IAdmTopAdapterCreator>(), Fake.Create<IDirectoryObjectProvider>(), _ => null!,
                Fake.Create<IAdaxesService>(), (s, p) => null!, Fake.Create<IDisplayNameUtils>(), Fake.Create<IDirectorySchemaOps>(),
                Fake.Create<IDirectoryPropertyValueConverter>(),
                Fake.Create<Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger>(), Fake.Create<IAdsiConvert>());
        }

        public class Fake : DispatchProxy
        {
            /// <summary>
            /// The default handler returns null for every call, so a proxy made without a handler
            /// returns null or a default value.
            /// </summary>
            private Func<MethodInfo, object?[]?, object?> handler = (m, a) => null;

            public static T Create<T>(Func<MethodInfo, object?[]?, object?>? handler = null)
            {
                T proxy = DispatchProxy.Create<T, Fake>();
                // DispatchProxy.Create makes the instance itself, so the handler can only be set
                // afterwards through a cast to Fake.
                if (handler != null)
                {
                    ((Fake)(object)proxy!).handler = handler;
                }
                return proxy;
            }

            protected override object? Invoke(MethodInfo? method, object?[]? args)
            {
                object? result = handler(method!, args);
                // A null cannot be returned for a value-type result, so non-void value-type
                // methods get a default instance instead: an int method returns 0, a bool method
                // false.
                return result == null && method!.ReturnType.IsValueType && method.ReturnType != typeof(void)
                    ? Activator.CreateInstance(method.ReturnType) : result;
            }
        }
    }
}
