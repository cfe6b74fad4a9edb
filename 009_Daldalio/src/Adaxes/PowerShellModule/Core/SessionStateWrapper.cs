/*
 * Adapts PowerShell's SessionState, and the location, drive, provider and module objects reachable
 * from it, to the module's own interfaces. The rest of the code reads the current location and
 * module path only through ISessionState. Every property read builds a new wrapper around the live
 * PowerShell object, so values are taken at access time and never cached. A null module, provider
 * or drive is returned as null rather than wrapped. The current location itself is wrapped without
 * a null check.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Presents the PowerShell session state of a cmdlet or provider through <see cref="ISessionState"/>.
/// </summary>
class SessionStateWrapper : ISessionState
{
    private readonly SessionState sessionState;

    public SessionStateWrapper(SessionState sessionState)
    {
        this.sessionState = sessionState;
    }

    public IPathIntrinsics Path
    {
        // A new wrapper is built on each read; the location is fetched only when CurrentLocation
        // is read.
        get { return new PathIntrinsicsWrapper(sessionState.Path); }
    }

    public IPSModuleInfo Module
    {
        get { return sessionState.Module == null ? null : new PSModuleInfoWrapper(sessionState.Module); }
    }

    private sealed class PathIntrinsicsWrapper : IPathIntrinsics
    {
        private readonly PathIntrinsics path;

        public PathIntrinsicsWrapper(PathIntrinsics path)
        {
            this.path = path;
        }

        public IPathInfo CurrentLocation
        {
            // Each read takes PowerShell's current location at that moment, so a later change of
            // location is seen by the next call.
            get { return new PathInfoWrapper(path.CurrentLocation); }
        }
    }

    private sealed class PathInfoWrapper : IPathInfo
    {
        private readonly PathInfo pathInfo;

        public PathInfoWrapper(PathInfo pathInfo)
        {
            this.pathInfo = pathInfo;
        }

        /// <summary>
        /// The provider's own drives implement <see cref="IDriveInfo"/> and are returned as they are,
        /// so callers can reach their other interfaces; other drives are wrapped.
        /// </summary>
        public IDriveInfo Drive
        {
            get
            {
                PSDriveInfo drive = pathInfo.Drive;
                if (drive == null)
                    return null;
                return drive as IDriveInfo ?? new DriveInfoWrapper(drive);
            }
        }

        public string Path
        {
            // Path is the PowerShell form of the location, including the drive. ProviderPath,
            // below, is the form the provider itself understands.
            get { return pathInfo.Path; }
        }

        public IProviderInfo Provider
        {
            get { return pathInfo.Provider == null ? null : new ProviderInfoWrapper(pathInfo.Provider); }
        }

        public string ProviderPath
        {
            get { return pathInfo.ProviderPath; }
        }
    }

    private sealed class DriveInfoWrapper : IDriveInfo
    {
        private readonly PSDriveInfo drive;

        public DriveInfoWrapper(PSDriveInfo drive)
        {
            this.drive = drive;
        }

        public PSCredential Credential
        {
            // Passed through unchanged, so callers see whatever credential the drive was created
            // with.
            get { return drive.Credential; }
        }

        public string Name
        {
            get { return drive.Name; }
        }

        public string Root
        {
            get { return drive.Root; }
        }
    }

    private sealed class ProviderInfoWrapper : IProviderInfo
    {
        private readonly ProviderInfo provider;

        public ProviderInfoWrapper(ProviderInfo provider)
        {
            this.provider = provider;
        }

        public string Name
        {
            // Only the provider name is exposed, so callers identify the provider by comparing
            // this string.
            get { return provider.Name; }
        }
    }

    private sealed class PSModuleInfoWrapper : IPSModuleInfo
    {
        private readonly PSModuleInfo module;

        public PSModuleInfoWrapper(PSModuleInfo module)
        {
            this.module = module;
        }

        public string Path
        {
            // Returns the module's Path as PowerShell reports it, with no further processing.
            get { return module.Path; }
        }
    }
}
