/*
 * Builds a serializable snapshot of a forest: its name, the names of its domains, and those trust
 * relations of the forest root domain that are forest trusts. GetForestInfo reads the name, the
 * domain list and the root domain through a DirectoryInfrastructureHelper on the caller's domain
 * connection. FetchForestRelations then opens its own connection to the root domain to read that
 * domain's trusts. The credentials for that bind come from DomainCredentialManager: the root
 * domain's are tried first, then those of the domain the caller connected to. The constructor
 * copies each list into a private array, so the object keeps no link to its inputs.
 */
using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Assert;
using Daldalio.Adaxes.Utils.Diagnostics;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Directory.Configuration
{
    [Serializable]
    internal class ForestInfrastructureInfo
    {
        private readonly string forestName;

        private readonly string[] domainNames;

        private readonly ReadOnlyCollection<TrustedRelation> trustedRelations;

        internal ForestInfrastructureInfo(string forestName, IList<string> domainNames,
            IList<TrustedRelation> relations)
        {
            this.forestName = forestName;

            // A null domainNames list fails here with a NullReferenceException.
            this.domainNames = new string[domainNames.Count];
            domainNames.CopyTo(this.domainNames, 0);

            // FetchForestRelations can pass null here when no forest trusts are found. In every
            // case the constructor either stores a non-null collection or throws.
            if (relations.IsNullOrEmpty())
            {
                TrustedRelation[] arrayRelations = new TrustedRelation[0];
                this.trustedRelations = new ReadOnlyCollection<TrustedRelation>(arrayRelations);
            }
            else
            {
                TrustedRelation[] arrayRelations = new TrustedRelation[relations.Count];
                relations.CopyTo(arrayRelations, 0);
                this.trustedRelations = new ReadOnlyCollection<TrustedRelation>(arrayRelations);
            }
        }

        public string ForestName
        {
            get { return forestName; }
        }

        public ReadOnlyCollection<string> DomainNames
        {
            get { return new ReadOnlyCollection<string>(domainNames); }
        }

        public ReadOnlyCollection<TrustedRelation> TrustedRelations
        {
            get { return trustedRelations; }
        }

        public static ForestInfrastructureInfo GetForestInfo(LdapConnection domainConnection)
        {
            if (domainConnection == null)
            {
                throw new ArgumentNullException("domainConnection");
            }

            try
            {
                DirectoryInfrastructureHelper infrastructureHelper =
                    new DirectoryInfrastructureHelper(domainConnection);

                string forestName = infrastructureHelper.ForestName;

                List<string> domains =
                    infrastructureHelper.FetchDomainNames();

                // ForestRootDomain is parsed as a DN and reduced to its domain name, which is then
                // used both for the credential lookup and as the target of the new connection.
                string rootDomain =
                    DirectoryObjectInfo.GetObjectDomain(new Adaxes.Ldap.DN(infrastructureHelper.ForestRootDomain));

                // Relations are read from the root domain, not from the connected domain whose
                // name is passed only as the credential fallback.
                List<TrustedRelation> relations = FetchForestRelations(
                    infrastructureHelper.DomainName, rootDomain);

                return new ForestInfrastructureInfo(forestName,
                    domains, relations);
            }
            catch (DirectoryException exc)
            {
                ComExceptionBuilder builder = new DirectoryErrorExceptionBuilder(exc, domainConnection);
                throw builder.CreateException();
            }
        }

        private static List<TrustedRelation> FetchForestRelations(string domainName, string rootDomainName)
        {
            // If the root-domain lookup throws InvalidDomainException, that counts the same as
            // finding no credentials, and the connected domain's credentials are used instead.
            NetworkCredential cred = null;

            try
            {
                cred = DomainCredentialManager.Instance.
                    GetCredential(rootDomainName);
            }
            catch (InvalidDomainException)
            {
                // do nothing
            }

            if (cred == null)
            {
                cred = DomainCredentialManager.Instance.
                    GetCredential(domainName);
            }

            NtdsDirectoryIdentifier rootDomainId = new NtdsDirectoryIdentifier(rootDomainName);

            // The using block disposes the temporary root-domain connection on every path,
            // including the early return after a failed bind.
            using (LdapConnection conn = new LdapConnection(rootDomainId))
            {
                try
                {
                    // A failed bind is not reported to the caller as an error: the forest is then
                    // returned with an empty relation list. Exceptions other than LdapException
                    // still propagate.
                    conn.Bind(cred);
                }
                catch (LdapException)
                {
                    return new List<TrustedRelation>();
                }

                DirectoryInfrastructureHelper helper =
                    new DirectoryInfrastructureHelper(conn);

                // Only relations whose IsForestTrust is true are kept; for example, two trusts of
                // which one is a forest trust leave a list of one.
                List<TrustedRelation> relations = helper.FetchTrustedRelations().
                    Filter(r => r.IsForestTrust);

                if (relations.IsNullOrEmpty())
                {
                    // An empty filter result is returned as null, whereas a failed bind returns an
                    // empty list.
                    relations = null;
                }

                return relations;
            }
        }

    }
}
