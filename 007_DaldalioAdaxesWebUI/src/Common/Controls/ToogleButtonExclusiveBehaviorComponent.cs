/*
 * Gives a client script component the client ids of the buttons listed in ToogleButtons, under the
 * property name toogleButtons. The buttons are passed to the script by id only.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A component tha operates on list of togglebuttons and leavese only one of them checked.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/ToogleButtonExclusiveBehaviorComponent.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ToogleButtonExclusiveBehaviorComponent")]
	public class ToogleButtonExclusiveBehaviorComponent : ScriptComponentBase
	{
		// Fields
		private Collection<ToogleButton> toogleButtons = new Collection<ToogleButton>();

		protected override void BuildScriptDescriptor(System.Web.UI.ScriptComponentDescriptor descriptor)
		{
			if (descriptor == null) throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);

			// add property value
			List<string> buttonReferences = new List<string>();
			foreach (ToogleButton button in this.toogleButtons)
			{
				// Only ClientID values are sent, read at the moment the descriptor is built; an
				// empty list still adds the property.
				buttonReferences.Add(button.ClientID);
			}
			descriptor.AddProperty("toogleButtons", buttonReferences);
		}

		// Properties
		public Collection<ToogleButton> ToogleButtons
		{
			get
			{
				return this.toogleButtons;
			}
		}
	}
}
