/*
 * Dual COM interface holding one account's Microsoft 365 settings; Location and SignInBlocked each
 * have a settable ...ModificationEnabled flag beside them, and Licenses has no setter.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    [Guid("CBAB1216-C215-419D-8C6A-4AC99868D0A5"),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    ComVisible(true)]
    public interface IAdmM365AccountProperties
    {
        string Location { get; set; }

        bool LocationModificationEnabled { get; set; }

        IAdmM365License[] Licenses { get; }

        string ObjectId { get; }

        bool SignInBlocked { get; set; }

        bool SignInBlockedModificationEnabled { get; set; }

        bool RevokeAllLicenses { get; set; }

        string InitialPassword { get; set; }

        bool ContainsModifications { get; }

        DateTime LastDirSyncTimeUtc { get; }

        /// <summary>
        /// Takes the tenant container and the same enabled-only switch that the container's
        /// license, SKU and service lookups accept.
        /// </summary>
        void InitAllLicenses(IAdmM365Container m365ContainerArg, bool enabledOnlyArg);
    }
}
