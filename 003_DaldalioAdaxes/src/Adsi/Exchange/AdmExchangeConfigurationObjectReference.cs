/*
 * An object reference tagged with an ExchangeConfigurationObjectReferenceType that changes how its
 * display name is built. The detailed part of the name comes from the adm-CustomAttributeText1
 * property when the search result has it. Otherwise it comes from the display name of the domain
 * taken from the object's DN. For an unknown identifier of the ExpansionServer type, the name is
 * the server part parsed from a legacy DN. Clone and the copy constructor keep the reference type.
 */
using System;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    public class AdmExchangeConfigurationObjectReference : AdmObjectReference
    {
        /// <summary>
        /// The name of the property read from SearchResult to supply the Exchange organization text
        /// used as detailed display info.
        /// </summary>
        public const string ExchangeOrganizationPropertyName = "adm-CustomAttributeText1";

        public AdmExchangeConfigurationObjectReference(ExchangeConfigurationObjectReferenceType objectReferenceType)
        {
            this.objectReferenceType = objectReferenceType;
        }

        public AdmExchangeConfigurationObjectReference(IAdmObjectReference prototype, ExchangeConfigurationObjectReferenceType objectReferenceType)
                                                            : base(prototype)
        {
            this.objectReferenceType = objectReferenceType;
        }

        public AdmExchangeConfigurationObjectReference(AdmExchangeConfigurationObjectReference prototype)
            : base(prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.objectReferenceType = prototype.ObjectReferenceType;
        }

        public AdmExchangeConfigurationObjectReference(string identifier, ExchangeConfigurationObjectReferenceType objectReferenceType)
                                                            : base(identifier)
        {
            this.objectReferenceType = objectReferenceType;
        }

        /// <summary>
        /// The copy constructor is used so the clone stays this subclass with the same reference
        /// type.
        /// </summary>
        public override object Clone()
        {
            return new AdmExchangeConfigurationObjectReference(this);
        }

        public ExchangeConfigurationObjectReferenceType ObjectReferenceType
        {
            get { return this.objectReferenceType; }
        }

        /// <summary>
        /// The sources are tried in order: the organization property, then a DN-type AdsPath of the
        /// search result, then ObjectDN. The first DN found is reduced to its domain name and
        /// turned into a display name. If none of these is available, the method returns null.
        /// </summary>
        protected override string GetDisplayNameDetailedInfo(IAdmServiceContext context)
        {
            DN dn = null;

            if (this.SearchResult != null)
            {
                if (this.SearchResult.Properties.Contains(AdmExchangeConfigurationObjectReference.ExchangeOrganizationPropertyName))
                {
                    return (string)this.SearchResult.Properties[AdmExchangeConfigurationObjectReference.ExchangeOrganizationPropertyName].Value;
                }
                else if (this.SearchResult.AdsPath.PathType == AdsPathType.DN)
                {
                    dn = new DN(this.SearchResult.AdsPath.DN);
                }
            }

            if (dn == null && !string.IsNullOrEmpty(this.ObjectDN))
            {
                dn = new DN(this.ObjectDN);
            }

            if (dn != null)
            {
                string domainName = Transform.ExtractDomainNameFromDN(dn);
                return DomainDisplayNameProvider.GetDomainDisplayName(context, domainName);
            }

            return null;
        }

        protected override string GetDisplayNameFromUnknownId(string unknownId)
        {
            string legacyDN;
            string organization;
            string server;

            // Only ExpansionServer references try LegacyDNParser; when parsing succeeds, the
            // server part is the display name, and in every other case the base behaviour applies.
            if (this.objectReferenceType == ExchangeConfigurationObjectReferenceType.ExpansionServer &&
                LegacyDNParser.TryParse(unknownId, out organization, out legacyDN, out server))
            {
                return server;
            }
            else
            {
                return base.GetDisplayNameFromUnknownId(unknownId);
            }
        }

        private ExchangeConfigurationObjectReferenceType objectReferenceType;
    }
}
