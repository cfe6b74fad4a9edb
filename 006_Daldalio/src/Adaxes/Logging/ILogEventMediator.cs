/*
 * Pairs two logging events with matching Raise methods, so signals pass through one shared object.
 */
using System;

namespace Daldalio.Adaxes.Logging;

internal interface ILogEventMediator
{
	event EventHandler LogDatabaseTypeChanged;
	event EventHandler<CommunicationStatusUpdatedEventArgs> CommunicationStatusUpdated;

	void RaiseLogDatabaseTypeChanged();

	void RaiseCommunicationStatusUpdated(CommunicationStatusInfo statusInfo);
}
