/*
 * Event data wrapping a caller-supplied map from string keys to integer masks; null is rejected
 * and the same dictionary instance is exposed.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	public class RetrieveMasksEventArgs: EventArgs
	{
		private readonly IDictionary<string, int> masks;


		public RetrieveMasksEventArgs( IDictionary<string, int> masks )
		{
			if( masks == null )
				throw new ArgumentNullException( "masks" );

			this.masks = masks;
		}

		public IDictionary<string, int> Masks
		{ get { return masks; } }
	}
}
