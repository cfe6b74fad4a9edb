namespace Daldalio.Adaxes
{
    /// <summary>
    /// The Ports class contains constants of Adaxes server TCP ports,
    /// managed code client should use to connect to the service.
    /// </summary>
    public static class AdmPorts
    {
        /// <summary>
        /// The port of the TCP channel to connect with managed code clients.
        /// </summary>
        public const int TcpChannel = 54782;

        /// <summary>
        /// The port of the HTTP channel to connect with managed code clients.
        /// </summary>
        public const int HttpChannel = 54783;
    }
}
