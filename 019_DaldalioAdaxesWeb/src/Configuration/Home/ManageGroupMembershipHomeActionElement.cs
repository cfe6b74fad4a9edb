#region Using directives

using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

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

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new ManageGroupMembershipHomeAction(this, context);
		}
	}
}
