/*
 * Declares the provider's dual COM entry point: lookups that return services by target server, by
 * domain, by host or by server identifier, and OpenObject, which binds a directory path through a
 * host.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// The provider namespace ("Adaxes:"): finds services and opens objects through them.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmNamespace
    {
        string DefaultConfigurationSet { get; set; }

        IAdmService GetNearestService(string targetServerArg, string usernameArg, string passwordArg);

        IAdmServices GetServicesForDomain(string domainNameArg, string usernameArg, string passwordArg);

        IAdmService GetService(string admHost, string usernameArg, string passwordArg);

        IAdmService GetService(string admHost, string targetServerArg, string usernameArg, string passwordArg);

        /// <summary>
        /// Takes only a server identifier and no credentials, unlike the other lookups.
        /// </summary>
        IAdmService GetServiceDirectly(string admServerId);

        /// <summary>
        /// The result is marshaled as IDispatch, so late-bound callers get a scriptable object;
        /// authOptions is passed as a raw int.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object OpenObject(string admHost, string adsPathArg, string usernameArg, string passwordArg, int authOptions);
    }
}
