/*
 * Contract for a per-key counter with increment, read and remove by key, plus an overall Count.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    /// <summary>
    /// Invalid login attempts counter.
    /// </summary>
    public interface IInvalidLoginAttemptsCounter
    {
        int Count { get; }

        void Increment(string key);

        int GetCount(string key);

        bool Remove(string key);
    }
}
