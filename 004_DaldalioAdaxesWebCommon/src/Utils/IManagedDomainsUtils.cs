/*
 * Looks up managed domains: all of them, optionally only operating ones; one by name; those in the
 * same forest as a given domain; and the domain or forest domains of an object given as a DN
 * string or a DN value.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Common.Utils
{
    public interface IManagedDomainsUtils
    {
        IList<ManagedDomain> GetAllDomains(bool operatingOnly);

        ManagedDomain GetDomain(string domainName);

        IList<ManagedDomain> GetDomainsFromSameForest(string domainName);

        IList<ManagedDomain> GetDomainsFromSameForest(ManagedDomain domain);

        ManagedDomain GetObjectDomain(string objectDN);

        ManagedDomain GetObjectDomain(DN objectDN);

        IList<ManagedDomain> GetObjectForestDomains(string objectDN);
    }
}
