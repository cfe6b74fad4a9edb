/*
 * Holds the process-wide remoting client, which is read and replaced with Interlocked operations.
 * EnsureInitializedByDefault builds a secure TCP client and installs it only if no client is set
 * yet. It takes channel settings from the config file only when that file's channel ref is "tcp".
 * SetClient replaces any client unconditionally.
 */
using System.Reflection;
using System.Threading;

using Daldalio.Remoting;
using Daldalio.Remoting.Channels.Tcp;
using Daldalio.Remoting.Configuration;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Serialization.Binary;

namespace Daldalio.Adaxes.Remoting;

class RemotingClientProvider
{
    static IRemotingClient instance;

    /// <summary>
    /// CompareExchange with null for both values is an atomic read that never changes the field.
    /// </summary>
    public static IRemotingClient Instance => Interlocked.CompareExchange(ref instance, null, null);

    public static void SetClient(IRemotingClient value)
    {
        Interlocked.Exchange(ref instance, value);
    }

    public static void EnsureInitializedByDefault(string configFilePath)
    {
        RemotingConfiguration config = null;
        if (!string.IsNullOrEmpty(configFilePath))
        {
            config = RemotingConfiguration.ReadFrom(configFilePath);
        }

        var channel = new TcpChannel();
        if (config?.Channel != null && config.Channel.Ref == "tcp")
        {
            channel.InitFrom(config.Channel.Settings);
        }
        // Set after InitFrom, so channel settings from the config file cannot leave it off.
        channel.Secure = true;

        var newClient = new RemotingClientBuilder()
            .SetChannel(channel)
            .SetupTypeBinder(SetupTypeNameBinder)
            .SetSerializer(new BinaryMessageSerializer())
            .AddCustomSink(new AdmClientMessageSink())
            .Build();

        // When a client already exists, the new one is discarded, so this never replaces an
        // earlier or explicitly set client.
        Interlocked.CompareExchange(ref instance, newClient, null);
    }

    static void SetupTypeNameBinder(TypeNameBinderParams parameters)
    {
        // Registers the executing assembly with AddToBeQualified and System.Core with
        // AddSystemCoreToAllowed on the binder parameters.
        parameters.AddToBeQualified(Assembly.GetExecutingAssembly().GetName())
            .AddSystemCoreToAllowed();
    }
}
