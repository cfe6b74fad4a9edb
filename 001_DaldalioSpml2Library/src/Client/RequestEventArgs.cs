/*
 * Event data wrapping one Request; the constructor rejects null and the property is read-only, so
 * handlers always see the request given at construction.
 */
using System;
using Daldalio.Spml2Library.Messages.Core;

namespace Daldalio.Spml2Library.Client
{
	public class RequestEventArgs :
		EventArgs
	{
		#region Fields

		private Request request;

		#endregion

		#region Constructors

		public RequestEventArgs( Request request )
		{
			if (request == null)
			{
				throw new ArgumentNullException( "request" );
			}
			this.request = request;
		}

		#endregion

		#region Properties

		public Request Request
		{
			get
			{
				return request;
			}
		}

		#endregion
	}
}
