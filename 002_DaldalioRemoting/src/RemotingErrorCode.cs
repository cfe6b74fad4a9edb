namespace Daldalio.Remoting
{
    /// <summary>
    /// Provides codes for <see cref="RemotingException"/>
    /// </summary>
    public enum RemotingErrorCode
    {
        ///<summary>Generic error.</summary>
        Generic = 0,


        /// <summary>Result of attempt to communicate with unknown/unregistered Remote object.</summary>
        UnknownRemoteObject,

        /// <summary>Communication protocol violation.</summary>
        ProtocolError
    }
}
