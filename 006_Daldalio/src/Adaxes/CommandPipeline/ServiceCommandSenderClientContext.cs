/*
 * A client context that reports the service as the sender of commands issued under it, and whose
 * clones keep that type so they report the same sender.
 */
namespace Daldalio.Adaxes.CommandPipeline
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Daldalio.Adaxes.AccessControl;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi;

    internal class ServiceCommandSenderClientContext : ClientContext, ICommandSenderProvider
    {
        #region Public methods

        public ServiceCommandSenderClientContext(ClientContext prototype)
            : base(prototype)
        {
        }

        public ServiceCommandSenderClientContext(string username, AccessToken accessToken, string hostname, ADS_AUTHENTICATION_ENUM authOptions, TimeZoneInfo timeZoneInfo)
            : base(username, accessToken, hostname, authOptions, timeZoneInfo)
        {
        }

        public CommandSender GetCommandSender()
        {
            return CommandSender.Service;
        }

        public override ClientContext Clone()
        {
            // Building the copy through the prototype constructor keeps it a
            // ServiceCommandSenderClientContext, so GetCommandSender on the clone still returns
            // Service.
            return new ServiceCommandSenderClientContext(this);
        }

        #endregion Public methods
    }
}
