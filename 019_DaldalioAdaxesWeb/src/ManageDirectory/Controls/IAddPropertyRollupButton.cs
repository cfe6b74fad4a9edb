using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents the "Add property" button of the additional properties section of the
	/// directory object form view control.
	/// </summary>
	public interface IAddPropertyRollupButton
	{
		/// <summary>
		/// Occurs when a user picks a property to add.
		/// </summary>
		event EventHandler<DirectoryPropertyEventArgs> AddProperty;

		/// <summary>
		/// Sets the properties the button offers: all of them, and the useful ones.
		/// </summary>
		void SetPropertiesToDisplay(IList<PropertyDisplayInfo> allPropertiesArg,
			IList<PropertyDisplayInfo> usefulPropertiesArg);
	}
}
