using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Only fixes the XML element name; target selection comes from the base class.
	/// </summary>
	public class UnlockAccountHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "unlockAccount"; } }

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new UnlockAccountHomeAction(this, context);
		}
	}
}
