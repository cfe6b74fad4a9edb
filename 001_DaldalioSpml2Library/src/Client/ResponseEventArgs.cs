/*
 * Event data wrapping one Response; the constructor rejects null and nothing can replace the value
 * afterwards, so handlers always get a non-null response.
 */
using System;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Client
{
	public class ResponseEventArgs :
		EventArgs
	{
		#region Fields

		private Response response;

		#endregion

		#region Constructors

		public ResponseEventArgs( Response response )
		{
			if (response == null)
			{
				throw new ArgumentNullException( "response" );
			}
			this.response = response;
		}

		#endregion

		#region Properties

		public Response Response
		{
			get
			{
				return response;
			}
		}

		#endregion
	}
}
