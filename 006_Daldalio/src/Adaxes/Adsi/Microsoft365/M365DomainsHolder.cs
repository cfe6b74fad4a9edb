using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    [XmlRoot("domains")]
    public class M365DomainsHolder
    {
        private M365DomainHolder[] domains;

        /// <summary>
        /// Parameterless constructors here and on the nested holder let XmlSerializer create
        /// instances before it sets their properties.
        /// </summary>
        public M365DomainsHolder()
        {
        }

        internal M365DomainsHolder(ICollection<M365Domain> domains)
        {
            // The array is sized from Count up front and filled in the collection's enumeration
            // order.
            this.domains = new M365DomainHolder[domains.Count];
            var i = 0;
            foreach (var domain in domains)
            {
                this.domains[i] = new M365DomainHolder(domain);
                i++;
            }
        }

        [XmlElement("domain", Namespace = "http://daldalio.com/adaxes")]
        public M365DomainHolder[] Domains
        {
            get { return domains; }
            set { domains = value; }
        }

        internal M365Domain[] ToDomains()
        {
            // When the array was never set, an empty array is returned instead of null, so callers
            // can always enumerate the result.
            if (domains == null)
            {
                return Array.Empty<M365Domain>();
            }

            return Array.ConvertAll(domains, x => x.ToDomain());
        }

        public class M365DomainHolder
        {
            private string name;
            private bool isDefault;
            private int status;
            private bool isInitial;

            public M365DomainHolder()
            {
            }

            internal M365DomainHolder(M365Domain prototype)
            {
                name = prototype.Name;
                isDefault = prototype.IsDefault;
                status = (int)prototype.Status;
                isInitial = prototype.IsInitial;
            }

            [XmlAttribute("name")]
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            [XmlAttribute("isDefault")]
            public bool IsDefault
            {
                get { return isDefault; }
                set { isDefault = value; }
            }

            [XmlAttribute("status")]
            public int Status
            {
                get { return status; }
                set { status = value; }
            }

            [XmlAttribute("isInitial")]
            public bool IsInitial
            {
                get { return isInitial; }
                set { isInitial = value; }
            }

            internal M365Domain ToDomain()
            {
                // The integer is cast back without a range check, so a status number with no named
                // enum member still produces a domain.
                return new M365Domain(name, isDefault, (M365DomainStatus)status, isInitial);
            }
        }
    }
}
