using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Daldalio.Remoting;
using Daldalio.Remoting.Channels.Tcp;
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

public class CalculatorService : MarshalByRefObjectBase, ICalculatorService
{
    public int Add(int a, int b) => a + b;

    public void Fail(string message) => throw new InvalidOperationException(message);

    public ICounter CreateCounter() => new Counter();

    public async Task<int> MultiplyAsync(int a, int b)
    {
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
        calculator = client.GetRemoteObject<ICalculatorService>($"tcp://127.0.0.1:{port}/Calculator.rem");
    }

    public void Dispose()
    {
        server.StopListening();
        (client as IDisposable)?.Dispose();
        (server as IDisposable)?.Dispose();
    }

    [Fact(Timeout = TimeoutMs)]
    public async Task CallOnProxyRunsOnServerAndReturnsResult()
    {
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
            return calculator.ReadCounter(counter);
        });

        Assert.Equal(2, value);
    }

    private static int GetFreePort()
    {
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
