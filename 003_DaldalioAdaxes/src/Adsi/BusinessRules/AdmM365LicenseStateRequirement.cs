/*
 * A COM-visible, serializable business-rule requirement that pairs a Microsoft 365 license with
 * the license state it expects. It also carries an enabled flag and a flag saying whether the
 * requirement can be checked. Each way of supplying a license passes it through
 * AdmM365License.ToAdmLicense before it is stored. Equality compares all four values and needs an
 * exact type match, and the hash uses the same values. ToAdmRequirement returns concrete instances
 * as they are and copies any other implementation.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.BusinessRules
{
    [ComVisible(true)]
    [ProgId("Adaxes.AdmM365LicenseStateRequirement")]
    [Guid("A33F0C2E-8944-4B57-841C-21524EB26AD9")]
    [Serializable]
    public sealed class AdmM365LicenseStateRequirement : IAdmM365LicenseStateRequirement
    {
        private bool enabled;
        private bool licenseState;
        private AdmM365License license;
        /// <summary>
        /// Starts as true, so an instance built with the parameterless constructor counts as
        /// checkable until it is changed.
        /// </summary>
        private bool canBeChecked = true;

        /// <summary>
        /// Leaves enabled and licenseState false and license null.
        /// </summary>
        public AdmM365LicenseStateRequirement()
        {
        }

        /// <summary>
        /// A license is required here; enabled and licenseState stay false.
        /// </summary>
        public AdmM365LicenseStateRequirement(IAdmM365License license, bool canBeChecked)
        {
            if (license == null)
            {
                throw new ArgumentNullException(nameof(license));
            }

            this.license = AdmM365License.ToAdmLicense(license);
            this.canBeChecked = canBeChecked;
        }

        /// <summary>
        /// Copies each value from another implementation and converts its license.
        /// </summary>
        public AdmM365LicenseStateRequirement(IAdmM365LicenseStateRequirement prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.enabled = prototype.Enabled;
            this.licenseState = prototype.LicenseState;
            this.canBeChecked = prototype.CanBeChecked;
            this.license = AdmM365License.ToAdmLicense(prototype.License);
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public bool LicenseState
        {
            get { return this.licenseState; }
            set { this.licenseState = value; }
        }

        public bool CanBeChecked
        {
            get { return this.canBeChecked; }
            set { this.canBeChecked = value; }
        }

        public IAdmM365License License
        {
            get
            {
                return this.license;
            }

            set
            {
                this.license = AdmM365License.ToAdmLicense(value);
            }
        }

        /// <summary>
        /// The exact runtime type must match. Licenses are compared with object.Equals, so two null
        /// licenses are equal.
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

            var other = (AdmM365LicenseStateRequirement)obj;
            return
                this.enabled == other.enabled &&
                this.licenseState == other.licenseState &&
                this.canBeChecked == other.canBeChecked &&
                Equals(this.license, other.license);
        }

        /// <summary>
        /// Mixes the same four values that Equals compares with the multiply-by-397-then-XOR step.
        /// Unchecked lets the product wrap rather than throw, and a null license adds 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = this.enabled.GetHashCode();
                hash = (hash * 397) ^ this.licenseState.GetHashCode();
                hash = (hash * 397) ^ (this.license != null ? this.license.GetHashCode() : 0);
                return (hash * 397) ^ this.canBeChecked.GetHashCode();
            }
        }

        /// <summary>
        /// Null maps to null. An existing instance is returned itself, not copied, so changes made
        /// through the result also reach the source. Other implementations are copied through the
        /// prototype constructor.
        /// </summary>
        internal static AdmM365LicenseStateRequirement ToAdmRequirement(IAdmM365LicenseStateRequirement source)
        {
            if (source == null)
            {
                return null;
            }

            if (source is AdmM365LicenseStateRequirement result)
            {
                return result;
            }

            return new AdmM365LicenseStateRequirement(source);
        }
    }
}
