/*
 * Event arguments carrying a non-null dictionary of integer masks keyed by property name, exposing
 * the caller's own instance so changes made through Masks reach the caller.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class RetrieveMasksEventArgs : EventArgs
	{
		readonly	IDictionary<string, int> masks;


		public RetrieveMasksEventArgs(IDictionary<string, int> masks)
		{
			if (masks == null)
			{
				throw new ArgumentNullException("masks");
			}

			this.masks = masks;
		}
		
		public IDictionary<string, int> Masks
		{
			get
			{
				return masks;
			}
		}
	}
}
