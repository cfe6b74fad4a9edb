/*
 * Creates SOAP clients for http and https URIs and checks credentials by sending a lookup for a
 * random identifier. An Spml2ResponseException counts as success because an SPML response came
 * back. Other Spml2Exceptions, including unauthorized, propagate, and any other exception is
 * wrapped in Spml2Exception.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Spml2 = Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Client
{
	public class SoapSpmlClientFactory :
		SpmlClientFactory
	{
		#region Static Fields

		private static readonly string[] supportedUriSchemes = { Uri.UriSchemeHttp, Uri.UriSchemeHttps };

		#endregion

		#region Properties

		protected override ICollection<string> SupportedUriSchemes
		{
			get
			{
				return supportedUriSchemes;
			}
		}

		#endregion

		#region Methods

		protected override SpmlClient CreateClient( Uri uri, NetworkCredential credential )
		{
			return new SoapSpmlClient( uri, credential );
		}

		protected override void VerifyCredential( Uri uri, NetworkCredential credential, SpmlClientAdapter adapter )
		{
			var client = new SoapSpmlClient( uri, credential );
			client.Adapter = adapter;

			try
			{
				// Two fresh GUIDs form an identifier for the lookup, so the check depends on an
				// answer arriving, not on any existing object.
				var pso = new Spml2.PsoIdentifier( Guid.NewGuid().ToString(), Guid.NewGuid().ToString() );
				var lookupRequest = new Spml2.LookupRequest( pso, Spml2.ReturnData.Identifier );
				client.Send( lookupRequest );
			}
			catch (Spml2ResponseException)
			{
				// no code
			}
			catch (Spml2Exception)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new Spml2Exception( exception.Message, exception );
			}
		}

		/// <summary>
		/// Removes the factory registration for both http and https.
		/// </summary>
		public static void UnregisterMe()
		{
			foreach (string uriScheme in supportedUriSchemes)
			{
				SpmlClientFactory.UnregisterFactory( uriScheme );
			}
		}

		#endregion
	}
}
