/*
 * Contract for a per-key counter that can be incremented and read.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public interface ICaptchaRequesterCounter
    {
        void Increment(string key);

        int GetCount(string key);
    }
}
