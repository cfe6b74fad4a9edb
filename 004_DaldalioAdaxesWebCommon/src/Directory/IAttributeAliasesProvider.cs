/*
 * Exposes the attribute aliases defined on the nearest service as simple pairs of an alias name
 * and its list of attribute names.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Interop.Adsi.Management;
    using Daldalio.Adaxes.Web.Common.Core;

    /// <summary>
    /// Holds one alias name and the attribute names it stands for; both must be non-null, and the
    /// list reference is stored as passed.
    /// </summary>
    public class Alias
    {
        public Alias(string name, IList<string> attributes)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (attributes == null)
            {
                throw new ArgumentNullException("attributes");
            }

            this.name = name;
            this.attributes = attributes;
        }

        string name;
        public string Name
        {
            get { return name; }
        }

        IList<string> attributes;
        public IList<string> Attributes
        {
            get { return attributes; }
        }
    }

    public class AttributeAliasesProvider : IAttributeAliasesProvider
    {
        private readonly IAdaxesServiceProvider serviceProvider;

        public AttributeAliasesProvider(IAdaxesServiceProvider serviceProvider)
        {
            if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");

            this.serviceProvider = serviceProvider;
        }

        public IList<Alias> GetAliasesAttributes()
        {
            var aliases = serviceProvider.GetNearestService().GetAttributeAliases();

            // Each alias from the service becomes one Alias, in the same order; the nearest
            // service is located again on every call.
            return Array.ConvertAll(aliases, x => new Alias(x.AliasName, x.AttributeNames));
        }
    }
}
