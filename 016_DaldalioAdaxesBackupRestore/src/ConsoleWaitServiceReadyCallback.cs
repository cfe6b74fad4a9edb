/*
 * Shows a progress indicator on the console while waiting for the service. OnStart replaces any
 * running indicator with a new one, and OnFinish and Dispose stop it. Messages are written without
 * a line break.
 */
using System;

namespace Daldalio.Adaxes.BackupRestore
{
	internal class ConsoleWaitServiceReadyCallback : IWaitServiceReadyCallback, IDisposable
	{
		private ProgressIndicator? indicator;
		private bool disposed;

		private void DisposeIndicator()
		{
			// Repeated calls do nothing once indicator is null.
			if (indicator != null)
			{
				lock (indicator)
				{
					indicator.Dispose();
					indicator = null;
				}
			}
		}

		#region IWaitServiceReadyCallback Members

		public void OnMessage(string message)
		{
			Console.Write(message);
		}

		public void OnStart()
		{
			DisposeIndicator();
			indicator = new ProgressIndicator();
		}

		public void OnFinish()
		{
			DisposeIndicator();
		}

		#endregion IWaitServiceReadyCallback Members

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					DisposeIndicator();
				}

				disposed = true;
			}
		}
		#endregion IDisposable Members
	}
}
