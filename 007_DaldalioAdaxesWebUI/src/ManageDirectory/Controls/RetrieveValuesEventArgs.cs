/*
 * Event data wrapping a caller-supplied map from string keys to object arrays; null is rejected
 * and entries a handler adds show through the caller's reference.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	public class RetrieveValuesEventArgs: EventArgs
	{
		private readonly IDictionary< string, object[] > values;


		public RetrieveValuesEventArgs( IDictionary< string, object[] > values )
		{
			if( values == null )
				throw new ArgumentNullException( "values" );

			this.values = values;
		}

		public IDictionary< string, object[] > Values
		{ get { return values; } }
	}
}
