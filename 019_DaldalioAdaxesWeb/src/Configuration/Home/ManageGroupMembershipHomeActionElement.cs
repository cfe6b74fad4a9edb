#region Using directives

using System.Configuration;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// The group choice is required here. Parameters are optional and take their element defaults
	/// when missing.
	/// </summary>
	public class ManageGroupMembershipHomeActionElement : HomeActionElement {
		public override string ElementName { get { return "manageGroupMembership"; } }

		/// <summary>
		/// Gets or sets information about selection of a group.
		/// </summary>
		/// <value>The group selection info.</value>
		[ConfigurationProperty("groupSelection", IsRequired = true)]
		public GroupSelectionInfoElement GroupSelectionInfo {
			get { return (GroupSelectionInfoElement)this["groupSelection"]; }
			set { this["groupSelection"] = value; }
		}

		[ConfigurationProperty("parameters", IsRequired = false)]
		public ManageGroupMembershipHomeActionParametersElement Parameters {
			get { return (ManageGroupMembershipHomeActionParametersElement)this["parameters"]; }
			set { this["parameters"] = value; }
		}
	}
}
