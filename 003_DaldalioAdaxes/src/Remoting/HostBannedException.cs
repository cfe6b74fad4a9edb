/*
 * Security exception reporting that a host is banned until a UTC time, carrying both values
 * through serialization.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
    [Serializable]
    internal class HostBannedException : SecurityException
    {
        public HostBannedException(string hostName, DateTime banExpirationTimeUtc)
        {
            this.hostName = hostName;
            this.expirationTimeUtc = banExpirationTimeUtc;
        }

        protected HostBannedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null) throw new ArgumentNullException("info");

            hostName = info.GetString(HostNameName);
            expirationTimeUtc = info.GetDateTime(ExpirationTimeName);
        }

        /// <summary>
        /// Built on each read from the resource template, with the expiration converted from UTC to
        /// local time and formatted for the current culture, so the text depends on the machine and
        /// culture reading it.
        /// </summary>
        public override string Message
        {
            get
            {
                return string.Format(CultureInfo.CurrentCulture,
                    RemotingStrings.ErrorHostIsBannedTemplate, hostName, expirationTimeUtc.ToLocalTime());
            }
        }

        /// <summary>
        /// These key names must match those read by the serialization constructor, or a
        /// deserialized exception loses its host and expiration.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");

            info.AddValue(HostNameName, hostName);
            info.AddValue(ExpirationTimeName, expirationTimeUtc);

            base.GetObjectData(info, context);
        }

        #region private fields

        private string hostName;
        private DateTime expirationTimeUtc;

        private const string HostNameName = "hostName";
        private const string ExpirationTimeName = "expirationTimeUtc";

        #endregion
    }
}
