/*
 * Abstract base for wrappers of person-like directory objects acting as Exchange recipients;
 * subclasses supply recipient operations through GetRecipientOperations.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory {
	public abstract class AdmPersonWrapper : AdmTopWrapper, IExchangeRecipient {

		#region Abstract methods
		public abstract IExchangeRecipientOps GetRecipientOperations();
		#endregion

		protected AdmPersonWrapper(
			IAdmTop admTop,
			AdmTopWrapperContext context)
			: base(admTop, context)
		{ }
	}
}
