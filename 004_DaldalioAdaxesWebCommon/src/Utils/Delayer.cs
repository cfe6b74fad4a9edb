/*
 * Waits asynchronously, either for a fixed number of milliseconds or for a random span taken from
 * the injected IRandom.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public class Delayer : IDelayer
    {
        private IRandom rnd;
        public Delayer(IRandom rnd)
        {
            if (rnd == null)
            {
                throw new ArgumentNullException("rnd");
            }
            this.rnd = rnd;
        }
        /// <summary>
        /// The wait in milliseconds is rnd.NextInt32(0, maxDelay), so its exact bounds depend on
        /// that IRandom implementation.
        /// </summary>
        public async Task RandomDelay(Int32 maxDelay) => await Task.Delay(rnd.NextInt32(0, maxDelay));

        public Task Delay(int delay) => Task.Delay(delay);
    }
}
