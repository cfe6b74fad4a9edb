/*
 * Extends the SMS gateway settings with the parts of an HTTP request: URL, method, headers, body
 * and its escaping, plus a flag for skipping response parsing.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Runtime.InteropServices;

	[ComVisible(true),
		InterfaceType(ComInterfaceType.InterfaceIsDual),
		Guid("B20A5B12-5933-4448-83F2-051C86EDF64F")]
	public interface IAdmSendSmsHttpGatewaySettings : IAdmSendSmsGatewaySettings
	{
		string Url { get; set; }
		
		ADM_HTTP2SMSGATEWAYMETHOD_ENUM Method { get; set; }
		
		string Headers { get; set; }
		
		string Body { get; set; }

		ADM_HTTP2SMSGATEWAYESCAPING_ENUM BodyEscaping { get; set; }

		bool SkipResponseParsing { get; set; }
	}
}
