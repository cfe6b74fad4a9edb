using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi;
using Collections = System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange {
	/// <summary>
	/// Serves as a base class for custom mailbox feature dialog boxes.
	/// </summary>
	public abstract class MailboxFeaturePropertiesDialog : Dialog {

		#region Public methods

		/// <summary>
		/// Makes specified editors readonly if the current identity does not have rights
		/// to modify the property, hides some editors that are not avaiable at all in the
		/// admin interface.
		/// </summary>
		/// <param name="allowedOperations">Hash set of the operations to which the current identity has access.</param>
		/// <returns>True is any editor of the dialog is allowed for modification.</returns>
		public abstract bool ApplyAccessControlRestrictions(Collections.HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations);

		/// <summary>
		/// Initializes dialog data according to given mailbox feature.
		/// </summary>
		/// <param name="feature">Mailbox features object.</param>
		public abstract void LoadData(IAdmExchangeMailboxFeature feature);

		/// <summary>
		/// Optionally populates dialog with the data from the recipient.
		/// </summary>
		/// <param name="recipientInfo">Recipient info.</param>
		public virtual void SetRecipientInfo(DirectoryObjectInfo recipientInfo) {
		}

		#endregion

	}
}
