#region Using directives

using System.Configuration;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// Base for actions that act on chosen directory objects; it adds the target selection element.
	/// </summary>
	public abstract class TargetObjectHomeActionElement : HomeActionElement {
		/// <summary>
		/// Gets or sets information about selection of target objects.
		/// </summary>
		/// <value>The target object selection info.</value>
		[ConfigurationProperty("targetObjectSelection")]
		public TargetObjectSelectionInfoElement TargetObjectSelectionInfo {
			get { return (TargetObjectSelectionInfoElement)this["targetObjectSelection"]; }
			set { this["targetObjectSelection"] = value; }
		}
	}
}
