/*
 * Each test gets a TCP remoting server on a free loopback port, with CalculatorService registered
 * as a singleton, and a client proxy to that service. The tests check that plain calls, task
 * results, server exceptions and objects returned by reference cross the connection. xUnit creates
 * a new instance for every test, so the constructor builds and Dispose tears down a separate
 * server and client each time. Two tests start servers of their own: one sends a captured request
 * frame with its header split into single bytes, the other watches a lease whose sponsor answers
 * zero.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Daldalio.Remoting;
using Daldalio.Remoting.Channels.Tcp;
using Daldalio.Remoting.Lifetime;
using Xunit;

namespace Security.Tests.Remoting;

/// <summary>
/// Remote interface of the test service; remote calls go through public interfaces only.
/// </summary>
public interface ICalculatorService
{
    int Add(int a, int b);

    void Fail(string message);

    ICounter CreateCounter();

    int ReadCounter(ICounter counter);

    Task<int> MultiplyAsync(int a, int b);
}

public interface ICounter
{
    int Increment();
}

public class Counter : MarshalByRefObjectBase, ICounter
{
    public int Value { get; private set; }

    public int Increment() => ++Value;
}

/// <summary>
/// A short-lived object whose sponsor answers zero, asking for renewal by InitialLeaseTime.
/// </summary>
public class ZeroSponsoredObject : MarshalByRefObjectBase, ISponsor
{
    public TimeSpan Renewal(ILease lease) => TimeSpan.Zero;

    /// <summary>
    /// The lease starts at 100 ms and this object registers itself as its own sponsor, so every
    /// renewal request reaches Renewal, which returns zero.
    /// </summary>
    protected override void OnLeaseInitialized(ILease currentLease)
    {
        currentLease.InitialLeaseTime = TimeSpan.FromMilliseconds(100);
        currentLease.Register(this);
    }
}

public class CalculatorService : MarshalByRefObjectBase, ICalculatorService
{
    public int Add(int a, int b) => a + b;

    public void Fail(string message) => throw new InvalidOperationException(message);

    public ICounter CreateCounter() => new Counter();

    public async Task<int> MultiplyAsync(int a, int b)
    {
        // Task.Yield makes the method hand back an unfinished task, so the result only arrives
        // after an await.
        await Task.Yield();
        return a * b;
    }

    /// <summary>
    /// Sees the server's own object when the client hands its proxy back.
    /// </summary>
    public int ReadCounter(ICounter counter) => ((Counter)counter).Value;
}

/// <summary>
/// A server and a client over TCP on a loopback port, without Windows authentication.
/// </summary>
public sealed class RemotingTests : IDisposable
{
    private const int TimeoutMs = 20_000;

    private readonly IRemotingServer server;
    private readonly IRemotingClient client;
    private readonly ICalculatorService calculator;

    public RemotingTests()
    {
        var port = GetFreePort();
        server = new RemotingServerBuilder()
            .SetChannel(new TcpChannel { ServerNetworkPort = port, ServerBindTo = "127.0.0.1", Secure = false })
            .RegisterWellKnownService(typeof(CalculatorService), "Calculator.rem", WellKnownObjectMode.Singleton)
            .Build();
        server.StartListening();

        client = new RemotingClientBuilder()
            .SetChannel(new TcpChannel { Secure = false })
            .Build();
        // The object name in the URI must match the "Calculator.rem" name the server registered.
        calculator = client.GetRemoteObject<ICalculatorService>($"tcp://127.0.0.1:{port}/Calculator.rem");
    }

    public void Dispose()
    {
        // Listening stops before disposal, and each Dispose runs only when the object implements
        // IDisposable.
        server.StopListening();
        (client as IDisposable)?.Dispose();
        (server as IDisposable)?.Dispose();
    }

    [Fact(Timeout = TimeoutMs)]
    public async Task CallOnProxyRunsOnServerAndReturnsResult()
    {
        // The synchronous proxy call runs on a pool thread, so the async test and its Timeout stay
        // in control while the call waits.
        var result = await Task.Run(() => calculator.Add(2, 40));

        Assert.Equal(42, result);
    }

    [Fact(Timeout = TimeoutMs)]
    public async Task TaskReturningCallIsSentAsynchronously()
    {
        Assert.Equal(42, await calculator.MultiplyAsync(6, 7));
    }

    [Fact(Timeout = TimeoutMs)]
    public async Task ExceptionThrownOnServerReachesClient()
    {
        var error = await Assert.ThrowsAsync<InvalidOperationException>(
            () => Task.Run(() => calculator.Fail("no such sum")));

        Assert.Equal("no such sum", error.Message);
    }

    [Fact(Timeout = TimeoutMs)]
    public async Task ObjectReturnedByReferenceStaysOnServer()
    {
        var value = await Task.Run(() =>
        {
            var counter = calculator.CreateCounter();
            counter.Increment();
            counter.Increment();
            // Both increments run on the server object, so reading it back through the handed-back
            // proxy gives 2.
            return calculator.ReadCounter(counter);
        });

        Assert.Equal(2, value);
    }

    /// <summary>
    /// The frame a client sends for Add(2, 40) is caught on a port no server holds yet, then sent
    /// to a server on that port with its header one byte at a time.
    /// </summary>
    [Fact(Timeout = TimeoutMs)]
    public async Task RequestWhoseHeaderArrivesInPiecesIsAnswered()
    {
        var piecePort = GetFreePort();
        byte[] frame;
        var catcher = new TcpListener(IPAddress.Loopback, piecePort);
        catcher.Start();
        try
        {
            // This call only serves to make the client send its frame. The catcher never answers,
            // so the exception the call ends with is swallowed.
            _ = Task.Run(() =>
            {
                try
                {
                    client.GetRemoteObject<ICalculatorService>($"tcp://127.0.0.1:{piecePort}/Calculator.rem").Add(2, 40);
                }
                catch (Exception)
                {
                }
            });
            using var sender = await catcher.AcceptTcpClientAsync();
            // Closed with a reset, so the port holds no closing connection when the server binds it.
            sender.LingerState = new LingerOption(true, 0);
            var header = new byte[11];
            await sender.GetStream().ReadExactlyAsync(header);
            // Bytes 7 to 10 of the 11-byte header are read as the length of the rest of the frame;
            // if they give 120, the frame is 131 bytes.
            frame = new byte[header.Length + BitConverter.ToInt32(header, 7)];
            header.CopyTo(frame, 0);
            await sender.GetStream().ReadExactlyAsync(frame, header.Length, frame.Length - header.Length);
        }
        finally
        {
            // Stopping the catcher frees the port so pieceServer can bind it.
            catcher.Stop();
        }

        var pieceServer = new RemotingServerBuilder()
            .SetChannel(new TcpChannel { ServerNetworkPort = piecePort, ServerBindTo = "127.0.0.1", Secure = false })
            .RegisterWellKnownService(typeof(CalculatorService), "Calculator.rem", WellKnownObjectMode.Singleton)
            .Build();
        pieceServer.StartListening();
        try
        {
            // NoDelay keeps the small writes from being merged, so each header byte goes out as
            // its own segment.
            using var raw = new TcpClient { NoDelay = true };
            await raw.ConnectAsync(IPAddress.Loopback, piecePort);
            var stream = raw.GetStream();
            // Each of the first 11 bytes goes out alone with a 5 ms pause after it, so the server
            // must put the header together from several reads; the body then follows in one write.
            for (int i = 0; i < 11; i++)
            {
                await stream.WriteAsync(frame, i, 1);
                await Task.Delay(5);
            }
            await stream.WriteAsync(frame, 11, frame.Length - 11);

            var reply = new byte[7];
            await stream.ReadExactlyAsync(reply);
            // After ".REM" and version 1.0, response type 0 carries the result.
            Assert.Equal(new byte[] { (byte)'.', (byte)'R', (byte)'E', (byte)'M', 1, 0, 0 }, reply);
        }
        finally
        {
            pieceServer.StopListening();
            (pieceServer as IDisposable)?.Dispose();
        }
    }

    [Fact(Timeout = TimeoutMs)]
    public async Task SponsorAnsweringZeroKeepsLeaseActive()
    {
        var leaseServer = new RemotingServerBuilder()
            .SetChannel(new TcpChannel { ServerNetworkPort = GetFreePort(), ServerBindTo = "127.0.0.1", Secure = false })
            .SetObjectRepository(new ObjectRepository(20))
            .Build();
        try
        {
            var obj = new ZeroSponsoredObject();
            leaseServer.Register(obj);

            // Six initial lease periods of 100 ms pass, yet the lease must still be Active even
            // though the sponsor answered zero.
            await Task.Delay(600);

            Assert.Equal(LeaseState.Active, ((ILease)obj.GetLifetimeService()).CurrentState);
        }
        finally
        {
            (leaseServer as IDisposable)?.Dispose();
        }
    }

    private static int GetFreePort()
    {
        // Port 0 lets the system choose a free port, which is read back from the endpoint; the
        // listener is stopped so the caller can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }
        finally
        {
            listener.Stop();
        }
    }
}
