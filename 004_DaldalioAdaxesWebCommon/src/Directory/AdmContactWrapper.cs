/*
 * Wraps a directory object as a contact and gets its Exchange recipient operations by passing the
 * wrapper to a factory injected at construction. IsContact accepts an object only if its runtime
 * type implements IAdmExchangeMailOps and its class is "contact", ignoring case.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

using Daldalio.Adaxes.Web.Common.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory {
	public class AdmContactWrapper : AdmPersonWrapper {

		private Func<AdmTopWrapper, IExchangeRecipientOps> recipientOpsFactory;

		public AdmContactWrapper(
			IAdmTop admTop,
			AdmTopWrapperContext context,
			Func<AdmTopWrapper, IExchangeRecipientOps> recipientOpsFactory)
			: base(admTop, context) 
		{
			if (recipientOpsFactory == null) {
				throw new ArgumentNullException("recipientOpsFactory");
			}

			this.recipientOpsFactory = recipientOpsFactory;
		}

		public override IExchangeRecipientOps GetRecipientOperations()
		{
			// Each call invokes the factory again with this wrapper, so whether operations are
			// reused depends on the factory.
			return this.recipientOpsFactory(this);
		}

		public static bool IsContact(IAdmTop admTop) {
			if (admTop == null) {
				throw new ArgumentNullException("admTop");
			}

			var adminType = admTop.GetType();

			// can the object underlying this AdmTopWrapper implement IAdmExchangeMailOps?
			if (!typeof(IAdmExchangeMailOps).IsAssignableFrom(adminType)) {
				return false;
			}

			// does the object have the "contact" object class?
			return String.Equals("contact", admTop.Class, StringComparison.OrdinalIgnoreCase);
		}
	}
}
