/*
 * Shows the wait cursor from construction until Dispose, so wrapping work in a using block marks
 * it busy.
 */
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Utils
{
	public class WaitCursor : System.IDisposable
	{
		private bool disposed;

		public WaitCursor()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		public void Dispose()
		{
			// The flag makes repeated Dispose calls reset the cursor only once.
			if (!disposed)
			{
				Cursor.Current = Cursors.Default;
				disposed = true;
			}
			System.GC.SuppressFinalize(this);
		}
	}
}
