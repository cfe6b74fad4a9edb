namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Resources;
	using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;

	/// <summary>
	/// Represents extender which attaches special behavior to the Panel control.
	/// </summary>
	[TargetControlType(typeof(System.Web.UI.WebControls.Panel))]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/FormButtonsQuickPanelBehavior.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.FormButtonsQuickPanelBehavior")]
	public class FormButtonsQuickPanelExtender : ExtenderBase
	{
		/// <summary>
		/// Builds script descriptor.
		/// </summary>
		protected override void BuildScriptDescriptor(ScriptBehaviorDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// When no submit component ID is set, the formSubmitComponent property is left out of
			// the descriptor entirely.
			if (!string.IsNullOrEmpty(FormSubmitComponentID))
			{
				// The lookup is made in the extender's naming container. If nothing is found
				// there, the raw ID is passed on unchanged, on the assumption that it is already a
				// client-side ID.
				System.Web.UI.Control control = NamingContainer.FindControl(FormSubmitComponentID);
				if (control != null)
				{
					descriptor.AddComponentProperty("formSubmitComponent", control.ClientID);
				}
				else
				{
					descriptor.AddComponentProperty("formSubmitComponent", FormSubmitComponentID);
				}
			}
		}

		/// <summary>
		/// Gets or sets ID of the form submit component control, i.e. button or link button.
		/// </summary>
		public string FormSubmitComponentID
		{
			get
			{
				return ViewStateAccessor.GetValue("formSubmitComponent", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("formSubmitComponent", value);
			}
		}
	}
}
