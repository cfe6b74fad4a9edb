/*
 * Adapts the generic random-key, self-cleaning string container to ICaptchaStorage: captcha texts
 * go in with a lifetime and come back out by the generated key. Count, TryGetValue and Add forward
 * explicitly to the base class. Remove is met by the base class's own public member.
 */
using System;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Common.Utils;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public class CaptchaStorage : RandomKeySelfCleaningContainer<string>, ICaptchaStorage
    {
        public CaptchaStorage(
            ITimerFactory timerFactory,
            TimeSpan cleanupInterval,
            int keyLength,
            ILogger logger) : base(timerFactory, cleanupInterval, keyLength, logger)
        { }

        #region Explicitly implemented

        int ICaptchaStorage.Count => base.Count;

        bool ICaptchaStorage.TryGetValue(string key, out string captchaText)
        {
            return base.TryGetValue(key, out captchaText);
        }

        /// <summary>
        /// The returned key is what CaptchaService hands out as the image id.
        /// </summary>
        string ICaptchaStorage.Add(string captchaText, TimeSpan lifeTime)
        {
            return base.Add(captchaText, lifeTime);
        }

        #endregion
    }
}
