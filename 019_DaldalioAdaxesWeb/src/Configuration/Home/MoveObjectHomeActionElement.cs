#region Using directives

using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// The target container is optional, unlike the group choice for membership actions.
	/// </summary>
	public class MoveObjectHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "moveObject"; } }

		/// <summary>
		/// Gets or sets information about selection of a target container.
		/// </summary>
		/// <value>The target container selection info.</value>
		[ConfigurationProperty("targetContainerSelection")]
		public ContainerSelectionElement TargetContainerSelectionInfo {
			get { return (ContainerSelectionElement)this["targetContainerSelection"]; }
			set { this["targetContainerSelection"] = value; }
		}

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new MoveObjectHomeAction(this, context);
		}
	}
}
