/*
 * Contract for incrementing a count per key and reading all counts together.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public interface IHostAddressesCounter
    {
        void Increment(string key);

        Dictionary<string, int> GetItems();

    }
}
