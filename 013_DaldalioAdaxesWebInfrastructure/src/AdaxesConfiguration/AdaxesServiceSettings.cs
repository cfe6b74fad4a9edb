using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
    /// <summary>
    /// Adapter over the service settings object, registered as IAdaxesServiceSettings; mail checks
    /// and sending go through the adaptee's MailSettings.
    /// </summary>
    [ServiceRegistration(typeof(IAdaxesServiceSettings))]
    public class AdaxesServiceSettings
        : DirectoryObject<IAdmServiceSettings>, IAdaxesServiceSettings
    {
        public AdaxesServiceSettings(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        /// <summary>
        /// Gets whether mail settings are configured
        /// </summary>
        public bool AreMailSettingsConfigured
        {
            get
            {
                // Any failure while reading the mail settings, including the settings being
                // unreadable, is reported as not configured rather than thrown.
                try
                {
                    // Mail counts as configured only when a host is set; a null or empty host
                    // means false.
                    return !string.IsNullOrEmpty(Adaptee.MailSettings.Host);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends mail notification to email address(es)
        /// </summary>
        /// <param name="fromAddress">String that represents email address(es) to send from</param>
        /// <param name="toAddress">String that represents email address(es) to send to</param>
        /// <param name="subject">String that represents mail message subject</param>
        /// <param name="text">String that represents mail message body</param>
        /// <returns>Operation result</returns>
        /// <remarks>Based on Adaxes.Management engine's <see cref="IAdmMailSettings.SendMail"/> method.</remarks>
        public OperationResult SendMail(
          string fromAddress, string toAddress, string subject, string text)
        {
            // Failures are returned inside the OperationResult, so callers must inspect the result
            // instead of relying on an exception.
            try
            {
                // The engine takes the recipient first and the sender fifth; the empty strings
                // fill the remaining arguments, so keep this order if the call changes.
                Adaptee.MailSettings.SendMail(toAddress, subject, text, "", fromAddress, "", "");
                return new OperationResult(OperationResultType.Success);
            }
            catch (Exception exception)
            {
                return new OperationResult(exception);
            }
        }
    }
}
