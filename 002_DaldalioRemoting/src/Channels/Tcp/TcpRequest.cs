/*
 * Holds an outgoing request: its type byte and an untyped payload (the client's content stream).
 */
namespace Daldalio.Remoting.Channels.Tcp
{
	internal struct TcpRequest
	{
		public const byte TypeNormal = 0;

		public byte RequestType { get; set; }

		public object Payload { get; set; }
	}
}
