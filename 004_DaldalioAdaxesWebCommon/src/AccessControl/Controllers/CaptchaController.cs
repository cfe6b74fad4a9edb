/*
 * Serves new captcha images and throttles requests per host, but only once the captcha store grows
 * large. While the store holds 18000 captchas or fewer, every request gets an image and nothing is
 * counted. Above that limit, each host's requests are counted in the requester counter. A host
 * already past 1000 counted requests is delayed and answered with HTTP 429 instead of an image.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public class CaptchaController : ApiController
    {
        private readonly AppHttpRequestState requestState;
        private readonly ICaptchaService captchaService;
        private readonly ICaptchaStorage captchaStorage;
        private readonly ICaptchaRequesterCounter captchaRequesterCounter;
        private readonly IDelayer delayer;
        private readonly ILogger logger;

        /// <summary>
        /// Compared with the count read before incrementing: counts 0 through 1000 pass, so a host
        /// gets 1001 counted requests before it is rejected.
        /// </summary>
        private const int HostAddressWarningLimit = 1000;
        private const int CaptchaStorageWarningLimit = 18000;
        /// <summary>
        /// Passed to IDelayer.RandomDelay before a 429 response is sent.
        /// </summary>
        private const int BruteforceProtectionDelay = 500;
        /// <summary>
        /// Cast to HttpStatusCode when the response is built.
        /// </summary>
        private const int TooManyRequestsStatusCode = 429;


        public CaptchaController(AppHttpRequestState requestState, ICaptchaService captchaService,
            ICaptchaStorage captchaStorage, ICaptchaRequesterCounter captchaRequesterCounter,
            IDelayer delayer, ILogger logger)
        {
            if (requestState == null)
            {
                throw new ArgumentNullException("requestState");
            }

            if (captchaService == null)
            {
                throw new ArgumentNullException("captchaService");
            }

            if (captchaStorage == null)
            {
                throw new ArgumentNullException("captchaStorage");
            }

            if (captchaRequesterCounter == null)
            {
                throw new ArgumentNullException("captchaRequesterCounter");
            }

            if (delayer == null)
            {
                throw new ArgumentNullException("delayer");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.requestState = requestState;
            this.captchaService = captchaService;
            this.captchaStorage = captchaStorage;
            this.captchaRequesterCounter = captchaRequesterCounter;
            this.delayer = delayer;
            this.logger = logger;
        }


        public async Task<IHttpActionResult> Get(
            ADM_THEMING_MODE_ENUM themeMode = default(ADM_THEMING_MODE_ENUM))
        {
            if (captchaStorage.Count > CaptchaStorageWarningLimit)
            {
                string requesterHost = requestState.UserHost.Address;
                int requesterCount = captchaRequesterCounter.GetCount(requesterHost);
                // Trace: a host read at 1000 is incremented to 1001 and logged once; its next
                // request reads 1001 and takes the rejection branch, where nothing is counted
                // further.
                if (requesterCount <= HostAddressWarningLimit)
                {
                    captchaRequesterCounter.Increment(requesterHost);
                    if (requesterCount == HostAddressWarningLimit)
                    {
                        logger.Warning("Too many suspicious requests to generate a captcha " +
                            "from the following IP address: {0}.\n" +
                            "All requests for captcha from this IP address submitted " +
                            "during the following minute will be rejected.", requesterHost);
                    }
                }
                else
                {
                    await delayer.RandomDelay(BruteforceProtectionDelay);
                    return StatusCode((HttpStatusCode)TooManyRequestsStatusCode);
                }
            }

            // Reached when the store is at or under the limit, or when the host is still within
            // its allowance.
            CaptchaImage captchaImage = captchaService.CreateImage(themeMode);
            return Ok(captchaImage);
        }
    }
}
