/*
 * Holds a serializable snapshot of one domain's layout: its name, the DNS names of its domain
 * controllers, its trusted relations, its functional level and the forest it belongs to.
 * GetDomainInfo builds the snapshot by querying a DirectoryInfrastructureHelper over a connection
 * the caller supplies. It then fetches the forest part through
 * ForestInfrastructureInfo.GetForestInfo on the same connection. The constructor copies each list
 * into a private array, so later changes to the caller's lists do not show through. All fields are
 * readonly, and the collections are exposed read-only.
 */
using System;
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
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Configuration
{
    [Serializable]
    internal class DomainInfrastructureInfo
    {
        private readonly string[] domainControllers;

        private readonly string domainName;

        private readonly ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM functionalLevel;

        private readonly ReadOnlyCollection<TrustedRelation> trustedRelations;

        private readonly ForestInfrastructureInfo forestInfo;

        internal DomainInfrastructureInfo(string domainName,
            IList<string> domainControllers,
            IList<TrustedRelation> trustedRelations,
            ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM functionalLevel,
            ForestInfrastructureInfo forestInfo)
        {
            this.domainName = domainName;
            
            this.functionalLevel = functionalLevel;

            // Copying into a private array detaches the snapshot from the caller's list; a null
            // domainControllers list fails here with a NullReferenceException.
            this.domainControllers = new string[domainControllers.Count];
            domainControllers.CopyTo(this.domainControllers, 0);

            // TrustedRelations is never null: either a copied array or an empty one is wrapped,
            // and a list that reaches the else branch as null throws on Count instead.
            if (trustedRelations.IsNullOrEmpty())
            {
                TrustedRelation[] emptyArray = new TrustedRelation[0];
                this.trustedRelations = new ReadOnlyCollection<TrustedRelation>(emptyArray);
            }
            else
            {
                TrustedRelation[] relationsArray = new TrustedRelation[trustedRelations.Count];
                trustedRelations.CopyTo(relationsArray, 0);
                this.trustedRelations = new ReadOnlyCollection<TrustedRelation>(relationsArray);
            }

            this.forestInfo = forestInfo;
        }

        public ReadOnlyCollection<string> DomainControllers
        {
            // A new read-only wrapper is made on every call; it views the private array without
            // copying it, so callers cannot add or replace names.
            get { return new ReadOnlyCollection<string>(domainControllers); }
        }

        public string DomainName
        {
            get { return domainName; }
        }

        public ForestInfrastructureInfo ForestInfo
        {
            get { return forestInfo; }
        }

        public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM FunctionalLevel
        {
            get { return functionalLevel; }
        }

        public ReadOnlyCollection<TrustedRelation> TrustedRelations
        {
            get { return trustedRelations; }
        }

        public static DomainInfrastructureInfo GetDomainInfo(LdapConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }


            try
            {
                // All of the helper's queries run over the given connection, and the domain name
                // also comes from the helper, not from the caller.
                DirectoryInfrastructureHelper infrastructureHelper = new DirectoryInfrastructureHelper(connection);

                List<string> domainControllersList = infrastructureHelper.FetchDomainDCDnsNames();

                List<TrustedRelation> trelations = infrastructureHelper.FetchTrustedRelations();

                ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM functionalLevel = infrastructureHelper.DomainFunctionalLevel;

                // Forest data is gathered on every domain lookup. GetDomainInfo therefore costs
                // the domain queries plus the forest ones, which include a separate bind to the
                // forest root domain.
                ForestInfrastructureInfo forestInfo =
                    ForestInfrastructureInfo.GetForestInfo(connection);

                return new DomainInfrastructureInfo(
                    infrastructureHelper.DomainName,
                    domainControllersList,
                    trelations,
                    functionalLevel,
                    forestInfo);
            }
            catch (DirectoryException exc)
            {
                // Any DirectoryException from these steps is rethrown as the exception the builder
                // creates from it and the connection; other exception types pass through
                // unchanged.
                ComExceptionBuilder builder = new DirectoryErrorExceptionBuilder(exc, connection);
                throw builder.CreateException();
            }
        }

    }
}
