using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Only fixes the XML element name; behaviour comes from the base class.
	/// </summary>
	public class RemoveGroupMemberHomeActionElement : ChangeGroupMemberHomeActionElement {
		public override string ElementName { get { return "removeGroupMember"; } }

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new RemoveGroupMemberHomeAction(this, context);
		}
	}
}
