namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Only fixes the XML element name; behaviour comes from the base class.
	/// </summary>
	public class RemoveGroupMemberHomeActionElement : ChangeGroupMemberHomeActionElement {
		public override string ElementName { get { return "removeGroupMember"; } }
	}
}
