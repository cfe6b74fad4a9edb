using System.Net;
using System.Net.Sockets;
using Daldalio.Remoting.Resources;
using Daldalio.Remoting.Serialization;
using Daldalio.Remoting.Utils;

namespace Daldalio.Remoting.Channels.Tcp;

/// <summary>
/// The actual channel implementation. Allows both server and client communication.
/// </summary>
public class TcpChannel : IChannel
{
    /// <summary>
    /// Locally used uri scheme.
    /// </summary>
    public const string UriScheme = "tcp";

    public TcpChannel()
    { }

    /// <summary>
    /// The TCP port the server is listening.
    /// </summary>
    public int ServerNetworkPort { get; set; } = 9999;

    /// <summary>
    /// The address for server to bind to. Neither can be used with <see cref="ServerRejectRemoteRequests"/>.
    /// </summary>
    public string? ServerBindTo { get; set; }

    /// <summary>
    /// Reject non-local requests. Neither can be used with <see cref="ServerBindTo"/>.
    /// </summary>
    public bool ServerRejectRemoteRequests { get; set; }

    /// <summary>
    /// The way the client should establish a secure session. Can be used either with
    /// <see cref="Secure"/> or individually. Although it is not really required for Kerberos
    /// it is sometimes mandated. Please note also Windows can auto detect this from the host name alone.
    /// The format it the host which is resolved with the reverse lookup from the IP address.
    /// </summary>
    public string? ClientTargetSpn { get; set; }

    /// <summary>
    /// Enable secure sessions. Allows to force using Kerberos or at least use Anonymous users (Negotiate flag).
    /// Otherwise - regular encrypted session is established. Obviously, the client and the server should be
    /// consistent in using this flag!
    /// </summary>
    public bool Secure { get; set; } = true;

    /// <summary>
    /// The timeout for authentication phase.
    /// </summary>
    public TimeSpan ServerAuthTimeout { get; set; } = TimeSpan.FromMinutes(1);

    /// <inheritdoc />
    public ServerChannelSink CreateServerSink(RemotingServer server)
    {
        ExceptionHelper.ThrowIfNull(server, nameof(server));

        return new TcpServerChannelSink(new TcpServerChannelSinkParams
        {
            EndPoint = new IPEndPoint(GetServerIpAddress(), ServerNetworkPort),
            MessageSerializer = server.Serializer,
            SerializationContextProvider = new MessageSerializationContextProvider(
                server.ObjectRepository, server, server.TypeNameBinder),
            Secure = Secure,
            AuthTimeout = ServerAuthTimeout
        });
    }

    /// <inheritdoc/>
    public ClientChannelSink CreateClientSink(RemotingClient client)
    {
        ExceptionHelper.ThrowIfNull(client, nameof(client));

        return new TcpClientChannelSink(new TcpClientChannelSinkParams
        {
            MessageSerializer = client.Serializer,
            SerializationContextProvider = new MessageSerializationContextProvider(
                client.ObjectRepository, client, client.TypeNameBinder),
            Secure = Secure,
            TargetSpn = ClientTargetSpn,
            LocalServerBaseUri = client.Server?.BaseUri
        });
    }

    /// <inheritdoc />
    /// <remarks>The actual work is done by <see cref="SelectPreferredAddress"/> static method.</remarks>
    public string PrepareUri(string uri)
    {
        ExceptionHelper.ThrowIfNull(uri, nameof(uri));

        var parsedUri = new System.Uri(uri);
        if (!StringComparer.OrdinalIgnoreCase.Equals(parsedUri.Scheme, UriScheme))
        {
            throw new ArgumentException(Strings.InvalidUriScheme);
        }

        // Literal IP addresses are returned as given; only host names are resolved, so that the
        // stored uri carries an address.
        if ((parsedUri.HostNameType == System.UriHostNameType.IPv4)
            || (parsedUri.HostNameType == System.UriHostNameType.IPv6))
        {
            return uri;
        }

        // When DNS returns no addresses the original uri is kept.
        var preferredAddress = SelectPreferredAddress(Dns.GetHostAddresses(parsedUri.DnsSafeHost));

        return preferredAddress == null
            ? uri
            : new UriBuilder(parsedUri) { Host = preferredAddress.ToString() }.ToString();
    }

    /// <summary>
    /// Assigns channel properties based on a simple string map.
    /// </summary>
    public void InitFrom(IDictionary<string, string> configSettings)
    {
        ExceptionHelper.ThrowIfNull(configSettings, nameof(configSettings));

        var comparer = StringComparer.OrdinalIgnoreCase;

        foreach (var entry in configSettings)
        {
            if (comparer.Equals(entry.Key, "port"))
            {
                // Invariant culture, so the file parses the same on every locale. A bad value
                // throws FormatException, and keys not listed here are ignored.
                ServerNetworkPort = Convert.ToInt32(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (comparer.Equals(entry.Key, "bindTo"))
            {
                ServerBindTo = entry.Value;
            }
            else if (comparer.Equals(entry.Key, "rejectRemoteRequests"))
            {
                ServerRejectRemoteRequests = Convert.ToBoolean(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (comparer.Equals(entry.Key, "servicePrincipalName"))
            {
                ClientTargetSpn = entry.Value;
            }
            else if (comparer.Equals(entry.Key, "secure"))
            {
                Secure = Convert.ToBoolean(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Helper function formatting base uri for the provided end point.
    /// </summary>
    public static string BuildBaseUri(EndPoint? endPoint)
    {
        return $"{UriScheme}{System.Uri.SchemeDelimiter}{endPoint}";
    }

    /// <summary>
    /// Helper function formatting base uri for the provided authority (host + port).
    /// </summary>
    public static string BuildBaseUri(string authority)
    {
        return UriScheme + System.Uri.SchemeDelimiter + authority;
    }

    /// <summary>
    /// Selects a preferred address from the available ones. The logic prefers v4 addresses if the stack is in
    /// dual mode. If there are none, it will fallback to v6.
    /// </summary>
    internal static IPAddress? SelectPreferredAddress(IPAddress[] addresses)
    {
        if (addresses.Length == 0)
        {
            return null;
        }

        var family = Socket.OSSupportsIPv4 ? AddressFamily.InterNetwork : AddressFamily.InterNetworkV6;

        var result = GetIpAddressByFamily(addresses, family);
        if ((result == null) && family == AddressFamily.InterNetwork)
        {
            family = AddressFamily.InterNetworkV6;
            result = GetIpAddressByFamily(addresses, family);
        }

        return result;
    }

    private IPAddress GetServerIpAddress()
    {
        // Loopback binding wins over ServerBindTo when both are set.
        if (ServerRejectRemoteRequests)
        {
            return Socket.OSSupportsIPv4 ? IPAddress.Loopback : IPAddress.IPv6Loopback;
        }

        return string.IsNullOrEmpty(ServerBindTo)
            ? (Socket.OSSupportsIPv4 ? IPAddress.Any : IPAddress.IPv6Any)
            : IPAddress.Parse(ServerBindTo);
    }

    private static IPAddress? GetIpAddressByFamily(IPAddress[] addresses, AddressFamily addressFamily)
    {
        return addresses.FirstOrDefault(t => t.AddressFamily == addressFamily);
    }
}
