/*
 * Immutable pair of an external logging database and the communication status recorded for it. The
 * shared LocalDBStatusInfo instance stands for the local database: it has no external database and
 * a success status.
 */
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging;

internal class CommunicationStatusInfo
{
    #region Static fields

    /// <summary>
    /// Created once and returned for every LocalDBStatusInfo request. Its ExternalDatabase is null,
    /// so callers must not expect a database object for the local case.
    /// </summary>
    private static readonly CommunicationStatusInfo localDBStatusInfo = 
        new CommunicationStatusInfo(null, ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS);

    #endregion

    #region Public members

    public CommunicationStatusInfo(
        ExternalDatabase externalDatabase, ADM_COMUNICATIONSTATUS_ENUM status)
    {
        this.externalDatabase = externalDatabase;
        this.status = status;
    }

    public static CommunicationStatusInfo LocalDBStatusInfo
    {
        get { return localDBStatusInfo; }
    }

    public ExternalDatabase ExternalDatabase
    {
        get { return externalDatabase; }
    }

    public ADM_COMUNICATIONSTATUS_ENUM Status
    {
        get { return status; }
    }

    #endregion

    #region Private fields

    private readonly ExternalDatabase externalDatabase;
    private readonly ADM_COMUNICATIONSTATUS_ENUM status;
    #endregion

}
