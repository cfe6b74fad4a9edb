/*
 * Describes one service plan by name, with enabled, auto-assignable and unavailable flags and an
 * optional custom display name. It is exposed to COM and to XmlSerializer through attribute-mapped
 * properties. Display names come either from the custom name or from ServiceDisplayNameProvider,
 * keyed by the service name. Static helpers classify a name as an Exchange service, convert any
 * IAdmM365Service into this class, and create placeholder entries marked unavailable. Equality
 * ignores case in the name and treats a null custom display name as empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [Serializable]
    [ComVisible(true)]
    [Guid("9F9EEAB8-A8DC-4208-9271-1177EA3A781A")]
    [ProgId("Adaxes.AdmM365Service")]
    public class AdmM365Service : IAdmM365Service
    {
        #region Construction/destruction

        /// <summary>
        /// The parameterless constructor lets XmlSerializer and COM create an instance before its
        /// properties are set.
        /// </summary>
        public AdmM365Service()
        {
        }

        public AdmM365Service(string serviceName, bool enabled, bool autoAssignable)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serviceName, nameof(serviceName));

            this.serviceName = serviceName;
            this.enabled = enabled;
            this.autoAssignable = autoAssignable;
        }

        public AdmM365Service(IAdmM365Service prototype)
        {
            if (null == prototype)
            {
                throw new ArgumentNullException(nameof(prototype));
            }
            this.enabled = prototype.Enabled;
            // Unavailable has no public setter, so in this class only this copy constructor and
            // CreateUnavailableService can set it.
            this.unavailable = prototype.Unavailable;
            this.serviceName = prototype.ServiceName;
            this.autoAssignable = prototype.AutoAssignable;
            this.customDisplayName = prototype.CustomDisplayName;
        }

        #endregion

        #region IAdmM365Service Members

        [XmlAttribute("serviceName")]
        public string ServiceName
        {
            get => serviceName;
            set => serviceName = value;
        }

        [XmlIgnore]
        public string ServiceDisplayName => GetDisplayName(true);

        [XmlAttribute("enabled")]
        public bool Enabled 
        { 
            get => enabled;
            set => enabled = value;
        }

        [XmlAttribute("isAutoAssignable")]
        public bool AutoAssignable
        {
            get => autoAssignable;
            set => autoAssignable = value;
        }

        [XmlAttribute("isUnavailable")]
        public bool Unavailable => unavailable;

        [XmlAttribute("customDisplayName")]
        public string CustomDisplayName
        { 
            get => customDisplayName;
            set => customDisplayName = value;
        }

        [XmlIgnore]
        public string DefaultDisplayName => GetDisplayName(false);

        public override string ToString()
        {
            return serviceName;
        }

        #endregion

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!(obj is AdmM365Service service))
            {
                return false;
            }

            // Names match without regard to case, and the hash below ignores case as well.
            return string.Equals(serviceName, service.serviceName, StringComparison.OrdinalIgnoreCase) &&
                   enabled == service.enabled &&
                   autoAssignable == service.autoAssignable &&
                   unavailable == service.unavailable &&
                   string.Equals(customDisplayName ?? string.Empty, service.customDisplayName ?? string.Empty, StringComparison.Ordinal);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var result = serviceName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(serviceName) : 0;
            result = (result * 397) ^ enabled.GetHashCode();
            result = (result * 397) ^ autoAssignable.GetHashCode();
            result = (result * 397) ^ unavailable.GetHashCode();
            // Skipping null and empty custom names keeps the hash consistent with Equals, which
            // treats them as the same value.
            if (!string.IsNullOrEmpty(customDisplayName))
            {
                result = (result * 397) ^ customDisplayName.GetHashCode();
            }
            return result;
        }

        public bool IsExchangeService(IList<string> ignoredServices)
        {
            return IsExchangeService(serviceName, ignoredServices);
        }

        public static bool IsExchangeService(string serviceName, IList<string> ignoredServices)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(serviceName, nameof(serviceName));

            // The match is a case-insensitive substring test: for example, the name
            // exchange_s_standard contains EXCHANGE and is reported as an Exchange service unless
            // ignoredServices lists it.
            if (serviceName.IndexOf("EXCHANGE", StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }

            if (ignoredServices != null)
            {
                // Membership uses the list's own Contains, so for a List<string> the name must
                // match exactly, case included, unlike the substring test above.
                if (ignoredServices.Contains(serviceName))
                {
                    return false;
                }
            }
            return true;
        }

        #region Internal Methods

        internal static AdmM365Service ToAdmService(IAdmM365Service source)
        {
            if (source == null)
            {
                return null;
            }
            // An instance of this class is returned as is; any other implementation is copied
            // through the prototype constructor.
            var result = source as AdmM365Service;
            if (result != null)
            {
                return result;
            }
            return new AdmM365Service(source);
        }

        internal static AdmM365Service CreateUnavailableService(string serviceName)
        {
            // The name still passes through the constructor's null-or-empty check; enabled and
            // auto-assignable are false, and the entry is flagged unavailable.
            return new AdmM365Service(serviceName, false, false) {
                unavailable = true
            };
        }

        #endregion

        #region Auxiliary Members

        private string GetDisplayName(bool useCustomDisplayName)
        {
            if (useCustomDisplayName && !string.IsNullOrEmpty(customDisplayName))
            {
                return customDisplayName;
            }

            // An empty name returns an empty string without asking ServiceDisplayNameProvider.
            if (string.IsNullOrEmpty(serviceName))
            {
                return string.Empty;
            }

            return ServiceDisplayNameProvider.GetServiceDisplayName(serviceName);
        }

        #endregion

        #region Private data

        private string serviceName;
        private bool enabled;
        private bool autoAssignable;
        private bool unavailable;

        private string customDisplayName;

        #endregion
    }
}
