/*
 * Asks the directory changes tracker whether a caller's state snapshot is still current, and
 * traces entry and exit through the injected logger. The caller passes the snapshot from its
 * previous check. It gets back the up-to-date flag together with the snapshot the tracker hands
 * back through its ref parameter, which it keeps for the next call.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils;

public class DirectoryChangesTracker : IDirectoryChangesTracker
{
    private readonly Interop.Adsi.Utils.IAdmDirectoryChangesTracker admObject;
    private readonly ILogger logger;

    public DirectoryChangesTracker(Interop.Adsi.Utils.IAdmDirectoryChangesTracker admObject, ILogger logger)
    {
        ExceptionHelper.ThrowIfNull(admObject, nameof(admObject));
        ExceptionHelper.ThrowIfNull(logger, nameof(logger));

        this.admObject = admObject;
        this.logger = logger;
    }

    public TrackDirectoryChangesResult IsUpToDate(object stateSnapshot)
    {
        logger.Trace(LogStrings.EnterMethodTemplate, nameof(DirectoryChangesTracker) + '.' + nameof(IsUpToDate));

        TrackDirectoryChangesResult result;
        // A local copy is needed for the ref call, so the caller's argument is never replaced;
        // only the returned result carries the tracker's new snapshot.
        var newStateSnapshot = stateSnapshot;
        var upToDate = admObject.IsUpToDate(ref newStateSnapshot);
        result = new TrackDirectoryChangesResult(upToDate, newStateSnapshot);

        logger.Trace(LogStrings.ExitMethodWithResultTemplate,
            nameof(DirectoryChangesTracker) + '.' + nameof(IsUpToDate), upToDate);

        return result;
    }
}
