using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    [XmlRoot("domains")]
    public class O365DomainsHolder
    {
        /// <summary>
        /// XmlSerializer needs the public parameterless constructors; Domains stays null until set.
        /// </summary>
        public O365DomainsHolder()
        { }

        internal O365DomainsHolder(ICollection<O365Domain> domains)
        {
            this.domains = new O365DomainHolder[domains.Count];

            var index = 0;

            foreach (var domain in domains)
            {
                this.domains[index] = new O365DomainHolder(domain);
                ++index;
            }
        }

        [XmlElement("domain", Namespace = "http://vendor.example/adaxes")]
        public O365DomainHolder[] Domains
        {
            get { return domains; }
            set { domains = value; }
        }

        internal O365Domain[] ToDomains()
        {
            // When no domains were set or deserialized, an empty array is returned instead of
            // null.
            if (domains == null)
            {
                return new O365Domain[0];
            }

            return Array.ConvertAll(domains, x => x.ToDomain());
        }

        public class O365DomainHolder
        {
            public O365DomainHolder()
            { }

            internal O365DomainHolder(O365Domain prototype)
            {
                name = prototype.Name;
                isDefault = prototype.IsDefault;
                status = (int)prototype.Status;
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

            internal O365Domain ToDomain()
            {
                return new O365Domain(name, isDefault, (O365DomainStatus)status);
            }

            private string name;
            private bool isDefault;
            private int status;
        }

        private O365DomainHolder[] domains;
    }
}
