/*
 * Describes client sessions with the service and their logons. AdmServiceSession parses the client
 * cookie once into a ClientContextId and answers host, user, process and domain queries from it.
 * The logon collection, open-object count and duration are passed in by its creator.
 * AdmServiceSessionLogon keeps one logon's user name, converted to NetBIOS form, and its Sid,
 * which it returns as a byte array.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Management
{
    [Serializable]
    class AdmServiceSession : IAdmServiceSession
    {
        private ClientContextId clientContext;
        private IADsCollection logons;
        private int openObjects, duration;

        public AdmServiceSession(string clientCookie,
            IADsCollection logons,
            int openObjects,
            int duration)
        {
            // The cookie is parsed once here. Every identity property below reads this parsed
            // context, not the raw string.
            this.clientContext = ClientContextId.Parse(clientCookie);
            this.logons = logons;
            this.openObjects = openObjects;
            this.duration = duration;
        }

        internal ClientContextId ClientContex
        {
            get { return clientContext; }
        }

        public int Id
        {
            // Computed on every read from the context's string form, so two sessions whose
            // contexts give the same string get the same Id.
            get { return clientContext.ToString().GetHashCode(); }
        }

        public string DnsHostName
        {
            get { return clientContext.DnsHostName; }
        }

        public string UserName
        {
            // Converted on every read, whereas AdmServiceSessionLogon converts its name once in
            // its constructor.
            get { return PrincipalCracker.ToNetbiosName(clientContext.UserPrincipalName); }
        }
        
        public int ProcessId
        {
            get { return clientContext.ProcessId; }
        }

        public int DomainId
        {
            get { return clientContext.DomainId; }
        }

        public int OpenObjects
        {
            get { return openObjects; }
        }

        public int Duration
        {
            get { return duration; }
        }

        public IADsCollection LogonSessions
        {
            get { return logons; }
        }

        public IADsCollection Statistics
        {
            // Every read throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }
    }

    [Serializable]
    class AdmServiceSessionLogon : IAdmServiceSessionLogon
    {
        private string userName;
        private Sid userSid;

        public AdmServiceSessionLogon(string userName, Sid userSid)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(userName, "userName");
            if (userSid == null)
            {
                throw new ArgumentNullException("userSid");
            }

            this.userName = PrincipalCracker.ToNetbiosName(userName);
            this.userSid = userSid;
        }

        public string UserName
        {
            get { return userName; }
        }

        public object UserSid
        {
            get
            {
                // A new array sized to BinaryLength is filled on each read, so changing the
                // returned bytes does not touch the stored Sid.
                byte[] bytes = new byte[userSid.BinaryLength];
                userSid.GetBinaryForm(bytes, 0);
                return bytes;
            }
        }
    }
}
