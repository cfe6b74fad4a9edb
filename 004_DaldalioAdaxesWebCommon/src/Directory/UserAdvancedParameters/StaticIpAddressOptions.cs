/*
 * Pairs a flag for assigning a static IP address with the address itself. It also supplies a
 * Json.NET converter that writes an IPAddress as its text form and reads it back by parsing.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class IPAddressConverter : Newtonsoft.Json.JsonConverter
	{

		/// <summary>
		/// Only the exact IPAddress type matches; derived types are not handled by this converter.
		/// </summary>
		public override bool CanConvert( Type objectType )
		{
			if ( objectType == typeof( System.Net.IPAddress ) )
			{
				return true;
			}
			return false;
		}

		public override object ReadJson( Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer )
		{
			if ( reader.TokenType == Newtonsoft.Json.JsonToken.Null )
			{
				return null;
			}
			return System.Net.IPAddress.Parse( Newtonsoft.Json.Linq.JToken.Load( reader ).ToString() );
			}

		public override void WriteJson( Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer )
		{
			Newtonsoft.Json.Linq.JToken.FromObject( value.ToString() ).WriteTo( writer );
		}
		}






	public class StaticIpAddressOptions
	{
		private bool assignStaticIpAddress;
		private System.Net.IPAddress staticIpAddress;

		public StaticIpAddressOptions(
			bool assignStaticIpAddress,
			System.Net.IPAddress staticIpAddress )
		{
			this.assignStaticIpAddress = assignStaticIpAddress;
			this.staticIpAddress = staticIpAddress;
		}

		public bool AssignStaticIPAddress
		{
			get
			{
				return this.assignStaticIpAddress;
			}
		}

		public System.Net.IPAddress StaticIPAddress
		{
			get
			{
				return this.staticIpAddress;
			}
		}
	}
}
