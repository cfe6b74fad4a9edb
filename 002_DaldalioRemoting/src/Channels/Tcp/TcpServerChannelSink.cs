/*
 * Listens for TCP clients and serves each connection on the thread pool. Every request frame is
 * deserialized into a Message and passed to the next sink. In secure mode this runs under the
 * caller's identity. The result is serialized back as a success response. Failures go back as
 * error responses on the same connection. The accept loop and every connection loop share one
 * cancellation token, set by StartListening and cancelled by StopListening.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Remoting.Lifetime;
using Daldalio.Remoting.Messaging;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Channels.Tcp
{
	internal class TcpServerChannelSink: ServerChannelSink
	{
		// Networking constants.
		// maximum delay for resending a "NoSuchObjectException" response to the client
		private const int unknownObjectUrlMaxDelayMs = 1000;
		// delay before accepting again after a failed accept
		private const int acceptRetryDelayMs = 1000;

		// Thread-Safe Singleton access variable
		private static IPAddress machineAddress;

		// Instance Variables
		private readonly bool secure;
		private readonly TimeSpan authTimeout;
		private readonly Serialization.IMessageSerializer messageSerializer;
		private readonly TcpListener listener;
		/// <summary>
		/// One buffer pool is shared by every connection this sink serves, for response
		/// serialization and the connections' own buffers.
		/// </summary>
		private readonly ByteArrayBufferPool bufferPool = new(10, 4096);
		private readonly Random random = new(DateTime.Now.Millisecond);
		private readonly Serialization.IMessageSerializationContextProvider serializationContextProvider;
		private CancellationTokenSource cts;

		public TcpServerChannelSink(TcpServerChannelSinkParams parameters)
		{
			listener = new TcpListener(parameters.EndPoint) { ExclusiveAddressUse = true };
			secure = parameters.Secure;
			authTimeout = parameters.AuthTimeout;
			messageSerializer = parameters.MessageSerializer;
			serializationContextProvider = parameters.SerializationContextProvider;
		}

		public override string BaseUri
		{
			get
			{
				var endpoint = (IPEndPoint)listener.LocalEndpoint;
				// A concrete bound address is used as is. A wildcard bind has no reachable address
				// of its own, so the machine address is substituted.
				if (!endpoint.Address.Equals(IPAddress.Any)
					&& !endpoint.Address.Equals(IPAddress.IPv6Any))
				{
					return TcpChannel.BuildBaseUri(endpoint);
				}
				IPAddress address = MachineAddress;
				if (address == null)
				{
					throw new InvalidOperationException(Strings.ErrorGetLocalIpAddress);
				}
				endpoint = new IPEndPoint(address, endpoint.Port);
				return TcpChannel.BuildBaseUri(endpoint);
			}
		}

		public override void StartListening()
		{
			listener.Start();
			var ctsLocal = new CancellationTokenSource();
			cts = ctsLocal;
			// The accept loop runs in the background. StartListening returns as soon as the
			// listener has started.
			Task.Run(() =>
				{
					DoAcceptTcpClients(ctsLocal.Token);
					return;
				}, ctsLocal.Token);
		}

		public override void StopListening()
		{
			// Cancelling first means the accept loop's token check stops it even if Stop surfaces
			// as an exception that the loop would otherwise retry after.
			cts?.Cancel();
			listener.Stop();
		}

		#region IDisposable members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				listener.Stop();
				cts?.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion //IDisposable members

		private static IPAddress MachineAddress
		{
			get
			{
				if (machineAddress == null)
				{
					IPAddress address = GetMachineAddress();
					//ignore result of here. just return existing value
					Interlocked.CompareExchange(ref machineAddress, address, null);
				}
				return machineAddress;
			}
		}

		/// <summary>
		/// The loop exits on cancellation or when the listener is disposed. After other accept errors,
		/// accepting goes on after a short wait.
		/// </summary>
		private async void DoAcceptTcpClients(CancellationToken cancellationToken)
		{
			bool breakLoop = false;
			while (!breakLoop)
			{
				try
				{
					TcpClient result = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
					var param = new object[] { result, cancellationToken };
					// Each accepted client is served on its own work item, so a long-running
					// connection does not hold up further accepts.
					ThreadPool.QueueUserWorkItem(new WaitCallback(DoAcceptTcpClient), param);
				}
				catch (OperationCanceledException)
				{
					break;
				}
				catch (InvalidOperationException)
				{
					// Also ObjectDisposedException: the listener is stopped or disposed.
					break;
				}
				catch (Exception)
				{
					await Task.Delay(acceptRetryDelayMs).ConfigureAwait(false);
				}
				// Checked after every accept, including after the retry delay. Cancellation
				// therefore ends the loop within one iteration.
				if (cancellationToken.IsCancellationRequested)
				{
					breakLoop = true;
				}
			}
		}

		private async void DoAcceptTcpClient(object state)
		{
			// An exception escaping the loop ends this connection without a reply. This includes
			// an IOException when the client disconnects, or a cancelled delay. The using
			// declaration then disposes the connection.
			try
			{
				object[] args = (object[])state;
				var tcpClient = (TcpClient)args[0];
				var cancellationToken = (CancellationToken)args[1];

				// Disables Nagle batching, lingers up to 3 seconds on close, and enables TCP
				// keep-alive on the accepted socket.
				tcpClient.NoDelay = true;
				tcpClient.LingerState = new LingerOption(true, 3);
				tcpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, 1);
				using var connection = new TcpServerConnection(tcpClient, secure, authTimeout, bufferPool);
				string baseUri = TcpChannel.BuildBaseUri(tcpClient.Client.LocalEndPoint);
				string callingBaseUri = TcpChannel.BuildBaseUri(tcpClient.Client.RemoteEndPoint);
				// The serialization context is resolved once per connection, from its local and
				// remote base URIs, and reused for every request on it.
				Serialization.IMessageSerializationContext serializationContext = serializationContextProvider.GetContext(baseUri, callingBaseUri);
				while (!cancellationToken.IsCancellationRequested)
				{
					TcpRequest request = await connection.ReadNextRequestAsync().ConfigureAwait(false);
					try
					{
						Message requestMessage;
						// The request stream is disposed before processing, so any bytes the
						// deserializer left unread are consumed first.
						using (var requestStream = (Stream)request.Payload)
						{
							requestMessage = messageSerializer.Deserialize(requestStream, serializationContext);
						}
						Message responseMessage;
						// When the connection has a remote identity, the next sink runs with it as
						// the current principal. The previous principal is restored afterwards.
						using (new IdentityContext(connection.RemoteIdentity))
						{
							responseMessage = await NextSink.ProcessMessage(requestMessage).ConfigureAwait(false);
						}

						using var responseStream = new ChunkedMemoryStream(bufferPool);
						messageSerializer.Serialize(responseMessage, responseStream, serializationContext);
						var response = new TcpResponse
						{
							ResponseType = TcpResponse.TypeSuccess,
							Payload = responseStream
						};
						await connection.SendResponseAsync(response).ConfigureAwait(false);
					}
					catch (UnknownRemoteObjectException e)
					{
						// Waits a random 0–999 ms before answering an unknown-object error. If
						// cancellation arrives during the wait, the connection ends without a
						// reply.
						await Task.Delay(random.Next(unknownObjectUrlMaxDelayMs), cancellationToken).ConfigureAwait(false);
						await SendErrorResponseAsync(connection, e).ConfigureAwait(false);
					}
					catch (Exception ex)
					{
						await SendErrorResponseAsync(connection, ex).ConfigureAwait(false);
					}
				}
			}
			catch (IOException) { }
			catch (Exception) { }
		}

		private static Task SendErrorResponseAsync(TcpServerConnection connection, Exception error)
		{
			var response = new TcpResponse
			{
				ResponseType = TcpResponse.TypeError,
				Payload = error
			};
			return connection.SendResponseAsync(response);
		}

		private static IPAddress GetMachineAddress()
		{
			IPAddress[] localAddresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
			return TcpChannel.SelectPreferredAddress(localAddresses);
		}

		private sealed class IdentityContext: IDisposable
		{
			private readonly IPrincipal principalToRestore;

			/// <summary>
			/// A null identity leaves Thread.CurrentPrincipal unchanged, and Dispose then restores
			/// nothing. Otherwise a GenericPrincipal with no roles is installed.
			/// </summary>
			public IdentityContext(WindowsIdentity idenityToSet)
			{
				if (idenityToSet != null)
				{
					principalToRestore = Thread.CurrentPrincipal;
					Thread.CurrentPrincipal = new GenericPrincipal(idenityToSet, Array.Empty<string>());
				}
			}

			public void Dispose()
			{
				if (principalToRestore != null)
				{
					Thread.CurrentPrincipal = principalToRestore;
				}
			}
		}
	}
}
