/*
 * Contract CaptchaService relies on: Add returns the key for a stored text, which TryGetValue and
 * Remove then take.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public interface ICaptchaStorage
    {
        int Count { get; }
        bool TryGetValue(string key, out string captchaText);
        string Add(string captchaText, TimeSpan lifeTime);
        bool Remove(string key);
    }
}
