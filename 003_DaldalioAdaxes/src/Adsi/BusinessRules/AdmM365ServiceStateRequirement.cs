/*
 * A COM-visible, serializable business-rule requirement that pairs a Microsoft 365 service with
 * the service state it expects. It also carries an enabled flag and a flag saying whether the
 * requirement can be checked. Each way of supplying a service passes it through
 * AdmM365Service.ToAdmService before it is stored. Equality compares all four values and needs an
 * exact type match, and the hash uses the same values. ToAdmRequirement returns concrete instances
 * unchanged and copies any other implementation.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.BusinessRules
{
    [ComVisible(true)]
    [ProgId("Adaxes.AdmM365ServiceStateRequirement")]
    [Guid("7F6F011E-D488-48C9-9ABE-36190ACDE174")]
    [Serializable]
    public sealed class AdmM365ServiceStateRequirement : IAdmM365ServiceStateRequirement
    {
        private bool enabled;
        private bool serviceState;
        private AdmM365Service service;
        /// <summary>
        /// Defaults to true, so an instance built with the parameterless constructor counts as
        /// checkable until it is set otherwise.
        /// </summary>
        private bool canBeChecked = true;

        /// <summary>
        /// Leaves enabled and serviceState false and service null.
        /// </summary>
        public AdmM365ServiceStateRequirement()
        {
        }

        /// <summary>
        /// A service must be given; enabled and serviceState keep their false defaults.
        /// </summary>
        public AdmM365ServiceStateRequirement(IAdmM365Service service, bool canBeChecked)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            this.service = AdmM365Service.ToAdmService(service);
            this.canBeChecked = canBeChecked;
        }

        /// <summary>
        /// Copies each value from another implementation and converts its service.
        /// </summary>
        public AdmM365ServiceStateRequirement(IAdmM365ServiceStateRequirement prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.enabled = prototype.Enabled;
            this.serviceState = prototype.ServiceState;
            this.canBeChecked = prototype.CanBeChecked;
            this.service = AdmM365Service.ToAdmService(prototype.Service);
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public bool ServiceState
        {
            get { return this.serviceState; }
            set { this.serviceState = value; }
        }

        public bool CanBeChecked
        {
            get { return this.canBeChecked; }
            set { this.canBeChecked = value; }
        }

        public IAdmM365Service Service
        {
            get
            {
                return this.service;
            }

            set
            {
                this.service = AdmM365Service.ToAdmService(value);
            }
        }

        /// <summary>
        /// The runtime types must match exactly. Services are compared through object.Equals, so
        /// two null services count as equal.
        /// </summary>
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            var other = (AdmM365ServiceStateRequirement)obj;
            return
                this.enabled == other.enabled &&
                this.serviceState == other.serviceState &&
                Equals(this.service, other.service) &&
                this.canBeChecked == other.canBeChecked;
        }

        /// <summary>
        /// Combines the four values that Equals uses, multiplying by 397 and XORing at each step.
        /// Unchecked makes overflow wrap, and a null service contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = this.enabled.GetHashCode();
                hash = (hash * 397) ^ this.serviceState.GetHashCode();
                hash = (hash * 397) ^ (this.service != null ? this.service.GetHashCode() : 0);
                return (hash * 397) ^ this.canBeChecked.GetHashCode();
            }
        }

        /// <summary>
        /// Null gives null. A concrete instance is returned as it is, so it stays shared with the
        /// caller. Any other implementation is copied through the prototype constructor.
        /// </summary>
        internal static AdmM365ServiceStateRequirement ToAdmRequirement(IAdmM365ServiceStateRequirement source)
        {
            if (source == null)
            {
                return null;
            }

            if (source is AdmM365ServiceStateRequirement result)
            {
                return result;
            }

            return new AdmM365ServiceStateRequirement(source);
        }
    }
}
