namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Only fixes the XML element name; target selection comes from the base class.
	/// </summary>
	public class UnlockAccountHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "unlockAccount"; } }
	}
}
