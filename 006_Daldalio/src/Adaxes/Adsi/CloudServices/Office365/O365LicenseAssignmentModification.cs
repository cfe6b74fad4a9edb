/*
 * Records, for one SKU, whether its license is assigned now and the pending change: true to
 * assign, false to revoke, null for no change. It then derives the state that will hold after the
 * change.
 */
using System.Security.AccessControl;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class O365LicenseAssignmentModification
	{
		private O365Sku sku;
		private bool isAssigned;
		private bool? isBeingAssigned;

		public O365LicenseAssignmentModification(O365Sku sku)
		{
			this.sku = sku;
		}

		public O365Sku Sku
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
			// A pending change overrides the current state. For example, IsAssigned true with
			// IsBeingAssigned null gives true, and IsBeingAssigned false gives false whatever
			// IsAssigned is.
			get { return IsBeingAssigned == true || (!IsBeingAssigned.HasValue && IsAssigned); }
		}
	}
}
