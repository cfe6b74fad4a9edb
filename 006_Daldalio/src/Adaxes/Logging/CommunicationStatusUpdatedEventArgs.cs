/*
 * Event argument that hands one CommunicationStatusInfo to handlers of a communication status
 * update, exposing the constructor's reference read-only.
 */
using System;


namespace Daldalio.Adaxes.Logging;

internal class CommunicationStatusUpdatedEventArgs : EventArgs
{
    #region Public members

    public CommunicationStatusUpdatedEventArgs(CommunicationStatusInfo statusInfo)
    {
        this.statusInfo = statusInfo;
    }

    public CommunicationStatusInfo StatusInfo
    {
        get { return statusInfo; }
    }

    #endregion

    #region Private fields

    private readonly CommunicationStatusInfo statusInfo;
    #endregion
}
