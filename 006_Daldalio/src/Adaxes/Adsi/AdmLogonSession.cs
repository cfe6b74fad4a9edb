using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Wraps a client logon session and reports it expired as soon as any attached lifetime
    /// restrictor says so.
    /// </summary>
    class AdmLogonSession : AdmMarshalByRefObject, IAdmLogonSession
    {
        private readonly IClientLogonSession innerSession;
        //  Lifetime restrictors are null by default;
        //  thus new AdmLogonSession always considered as NOT expired.
        private List<ILogonSessionLifetimeRestrictor> lifetimeRestrictors;
        private readonly object syncRoot = new object();

        public AdmLogonSession(IClientLogonSession innerSession)
        {
            this.innerSession = innerSession;
        }

        public string Username
        {
            get { return innerSession.ClientUsername; }
        }

        public bool SetClientTimeZoneIfEmpty(TimeZoneInfo timeZone)
        {
            return innerSession.SetClientTimeZoneIfEmpty(timeZone);
        }

        internal IClientLogonSession InnerSession
        {
            get { return innerSession; }
        }

        public virtual bool IsExpired()
        {
            //  We need to lock because IsSessionExpired() call may require AD query
            //  which might take significant amount of time.
            //  The lock affects authorization requests processing only.
            lock (syncRoot)
            {
                // No restrictors attached means the session never expires.
                if (lifetimeRestrictors == null)
                {
                    //  ExtPropertiesOps.GetExProperties(), which creates and caches IAdmLogonSession
                    //  instances, is not executed with any lifetime restrictors.
                    return false;
                }

                foreach (var restrictor in lifetimeRestrictors)
                {
                    if (restrictor.IsSessionExpired())
                    {
                        //  At least one restrictor expired; mark logon session as expired
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Add lifetime restrictor that will be checked each time Adaxes client checks current session for authorization.
        /// <para>
        /// Session is considered as expired if at least one lifetime restrictor indicate expiration.
        /// </para>
        /// </summary>
        /// <param name="lifetimeRestrictor">Lifetime restrictor instance. Must be not null.</param>
        public void AddLifetimeRestrictor(ILogonSessionLifetimeRestrictor lifetimeRestrictor)
        {
            lock (syncRoot)
            {
                if (lifetimeRestrictors == null)
                {
                    lifetimeRestrictors = new List<ILogonSessionLifetimeRestrictor>(1);
                }

                lifetimeRestrictors.Add(lifetimeRestrictor);
            }
        }

        public void CopyLifetimeRestrictorsFrom(AdmLogonSession otherSession)
        {
            lock (syncRoot)
            {
                // Both locks are held while copying, so neither list changes mid-copy; the
                // target's lock is always taken first.
                lock (otherSession.syncRoot)
                {
                    var otherLifetimeRestrictors = otherSession.lifetimeRestrictors;

                    // Copying from a session without restrictors leaves this session unchanged,
                    // including a null list.
                    if (otherLifetimeRestrictors == null)
                    {
                        return;
                    }

                    if (lifetimeRestrictors == null)
                    {
                        lifetimeRestrictors = new List<ILogonSessionLifetimeRestrictor>(otherLifetimeRestrictors.Count);
                    }

                    // Restrictor instances are shared, not cloned, and adding them again keeps
                    // duplicates.
                    lifetimeRestrictors.AddRange(otherLifetimeRestrictors);
                }
            }
        }
    }
}
