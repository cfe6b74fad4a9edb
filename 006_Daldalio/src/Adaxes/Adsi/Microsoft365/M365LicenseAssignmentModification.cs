/*
 * Tracks one SKU's license state for an account: whether it is currently assigned, plus an
 * optional pending change.
 */
namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal class M365LicenseAssignmentModification
    {
        public M365LicenseAssignmentModification(M365Sku sku)
        {
            this.sku = sku;
        }

        public M365Sku Sku
        {
            get { return sku; }
            set { sku = value; }
        }

        public bool IsAssigned
        {
            get { return isAssigned; }
            set { isAssigned = value; }
        }

        public bool? IsBeingAssigned
        {
            get { return isBeingAssigned; }
            set { isBeingAssigned = value; }
        }

        public bool WillBeAssigned
        {
            // A pending change wins over the current state. For example, IsAssigned true with
            // IsBeingAssigned false gives false, and with null gives true.
            get { return IsBeingAssigned ?? IsAssigned; }
        }

        private M365Sku sku;
        private bool isAssigned;
        private bool? isBeingAssigned;
    }
}
