/*
 * Prints a dot to the console once per second on a background thread until it is disposed. Dispose
 * clears the loop flag and then blocks on an event that the thread sets after writing the final
 * newline, so output that follows the using block starts on a new line.
 */
using System;
using System.Threading;

namespace Daldalio.Adaxes.BackupRestore
{
   public sealed class ProgressIndicator : IDisposable
   {
      /// <summary>
      /// Written by the disposing thread and read by the dot-printing loop; the loop checks it only
      /// once per one-second sleep, so Dispose can wait up to about a second.
      /// </summary>
      private bool continueProgressThread;
      private ManualResetEvent progressCompleteEvent;

      public ProgressIndicator()
      {
         this.continueProgressThread = true;
         this.progressCompleteEvent = new ManualResetEvent(false);
         Thread thread = new Thread(new ThreadStart(ShowProgressIndicator));
         thread.Start();
      }

      #region IDisposable Members

      bool disposed = false;

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      private void Dispose(bool disposing)
      {
         if (disposed)
         {
            return;
         }

         if (disposing)
         {
            this.continueProgressThread = false;
            // Waiting here means the event is disposed only after the worker thread has set it.
            this.progressCompleteEvent.WaitOne();
            this.progressCompleteEvent.Dispose();
            this.progressCompleteEvent = null;
         }

         disposed = true;
      }

      #endregion

      private void ShowProgressIndicator()
      {
         TimeSpan defaultSleepTime = new TimeSpan(0, 0, 1);
         while (this.continueProgressThread)
         {
            Console.Write(".");
            Thread.Sleep(defaultSleepTime);
         }

         Console.WriteLine();
         this.progressCompleteEvent.Set();
      }
   }
}
