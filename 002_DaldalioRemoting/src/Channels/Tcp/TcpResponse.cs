/*
 * Holds a response type, with its constants for success, legacy error and error, and an untyped
 * payload.
 */
namespace Daldalio.Remoting.Channels.Tcp
{
	internal struct TcpResponse
	{
		public const byte TypeSuccess = 0;
		public const byte TypeErrorLegacy = 1;
		public const byte TypeError = 2;

		public byte ResponseType { get; set; }

		public object Payload { get; set; }
	}
}
