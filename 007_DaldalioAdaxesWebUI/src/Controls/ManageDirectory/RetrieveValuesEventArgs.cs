/*
 * Event arguments carrying a non-null dictionary of value arrays keyed by property name, exposing
 * the caller's own instance so changes made through Values reach the caller.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class RetrieveValuesEventArgs : EventArgs
	{
		readonly IDictionary<string, object[]> values;


		public RetrieveValuesEventArgs(IDictionary<string, object[]> values)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			this.values = values;
		}

		public IDictionary<string, object[]> Values
		{
			get
			{
				return values;
			}
		}
	}
}
