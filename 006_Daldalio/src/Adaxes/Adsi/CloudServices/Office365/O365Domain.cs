/*
 * Immutable value describing a tenant domain by name, default flag and status.
 */
namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    internal class O365Domain
    {
        public O365Domain(string name, bool isDefault, O365DomainStatus status)
        {
            this.name = name;
            this.isDefault = isDefault;
            this.status = status;
        }

        /// <summary>
        /// Two domains are equal when the name (ordinal, case-sensitive), default flag and status
        /// all match, so domains can serve as dictionary or set keys.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            var domain = obj as O365Domain;
            if (domain == null)
            {
                return false;
            }

            return string.Equals(name, domain.name) && isDefault == domain.isDefault && status == domain.status;
        }

        /// <summary>
        /// Combines the same three fields as Equals, with a null name contributing 0, so equal
        /// domains get equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return (((name != null ? name.GetHashCode() : 0) * 397) ^ isDefault.GetHashCode()) * 397 ^ (int)status;
        }

        public string Name { get { return name; } }
        public bool IsDefault { get { return isDefault; } }
        public O365DomainStatus Status { get { return status; } }

        private readonly string name;
        private readonly bool isDefault;
        private readonly O365DomainStatus status;
    }
}
