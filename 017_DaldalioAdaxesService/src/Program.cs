using System;
using System.ServiceProcess;
using System.Threading;

namespace Daldalio.Adaxes.Service
{
    internal static class Program
    {
        /// <summary>
        /// Started by the service control manager (no interactive session), the service runs under
        /// it; started any other way, it runs the service's start in the console, with the service's
        /// log written there, and its stop on Ctrl+C or at the end of standard input.
        /// </summary>
        private static void Main(string[] args)
        {
            if (!Environment.UserInteractive)
            {
                ServiceBase.Run(new AdaxesService());
                return;
            }

            using (var stopRequested = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopRequested.Set();
                };

                Logger.LoggerEvent += WriteLogEntry;
                AdaxesService.Start();

                new Thread(() =>
                {
                    while (Console.In.ReadLine() != null)
                    {
                    }
                    stopRequested.Set();
                }) { IsBackground = true }.Start();

                stopRequested.Wait();
                AdaxesService.Shutdown();
            }
        }

        private static void WriteLogEntry(object sender, LoggerEventArgs e)
        {
            Console.Error.WriteLine("{0:u} [{1}] {2}", DateTime.UtcNow, e.Type, e.Exception != null ? e.Exception.ToString() : e.Message);
        }
    }
}
