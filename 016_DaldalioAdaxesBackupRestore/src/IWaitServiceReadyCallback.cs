namespace Daldalio.Adaxes.BackupRestore
{
	/// <summary>
	/// Told by ServiceInfo.WaitUntilServiceReady why it waits (OnMessage), when the wait starts
	/// and when it ends.
	/// </summary>
	public interface IWaitServiceReadyCallback
	{
		void OnMessage(string message);
		void OnStart();
		void OnFinish();
	}
}
