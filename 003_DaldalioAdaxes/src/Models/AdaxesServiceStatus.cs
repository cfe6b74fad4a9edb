namespace Daldalio.Adaxes.Models
{
	/// <summary>
	/// Status of the (remote) Adaxes service.
	/// This is de-facto mapping of ADM_SERVICESTATUS_ENUM
	/// </summary>
	public enum AdaxesServiceStatus
	{
		Unavailable = 0,
		Initializing = 1,
		Available = 2,
		ShuttingDown = 3,
		Replicating = 4,
		WaitingAuth = 5,
		Paused = 6,
		Unknown = 7
	}
}
