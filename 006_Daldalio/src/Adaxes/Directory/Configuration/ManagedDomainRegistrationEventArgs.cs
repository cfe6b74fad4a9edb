/*
 * Event data for a change in a managed domain's registration: the domain, the action taken, and
 * whether a removal is final.
 */
using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Directory.Configuration
{
    internal class ManagedDomainRegistrationEventArgs : EventArgs
    {
        private readonly ManagedDomain managedDomain; 
        private readonly ManagedDomainRegistrationAction action;
        private readonly bool finalRemove;

        public ManagedDomain ManagedDomain
        {
            get { return managedDomain; }
        }

        public ManagedDomainRegistrationAction RegistrationAction
        {
            get { return action; }
        }

        public bool IsFinalRemove
        {
            get { return finalRemove; }
        }

        public ManagedDomainRegistrationEventArgs(
            ManagedDomain managedDomain, ManagedDomainRegistrationAction action, bool finalRemove)
        {
            this.managedDomain = managedDomain;
            this.action = action;
            this.finalRemove = finalRemove;
        }

        public override string ToString()
        {
            // Builds, for example, "Action: <action>, Domain: example.com. Status: <status>. Final
            // remove", with the last part added only for a final removal.
            var sbResult = new StringBuilder();
            sbResult.AppendFormat(CultureInfo.CurrentCulture, "Action: {0}, ", action);
            // Appends the domain's own ToString; a null domain appends nothing.
            sbResult.Append(managedDomain);
            if (finalRemove)
            {
                sbResult.AppendFormat(CultureInfo.CurrentCulture, ". Final remove");
            }

            return sbResult.ToString();
        }
    }
}
