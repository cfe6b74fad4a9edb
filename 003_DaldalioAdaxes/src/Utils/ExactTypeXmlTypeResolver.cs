using System;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// <see cref="XmlTypeResolver"/> implementation that returns an exact <see cref="Type"/>
    /// specified on <see cref="ExactTypeXmlTypeResolver"/> construction.
    /// </summary>
    public class ExactTypeXmlTypeResolver : XmlTypeResolver
    {
        private readonly Type type;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExactTypeXmlTypeResolver"/> class.
        /// </summary>
        /// <param name="type">Type that will be returned by <see cref="ResolveType"/> method.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="type"/> is <see langword="null"/>.
        /// </exception>
        public ExactTypeXmlTypeResolver(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            this.type = type;
        }


        /// <summary>
        /// Returns <see cref="Type"/> specified on the resolver construction.
        /// </summary>
        /// <param name="typeName">Type name.</param>
        /// <returns><see cref="Type"/> specified on the resolver construction</returns>
        public override Type ResolveType(string typeName)
        {
            // The type name is ignored.
            return this.type;
        }
    }
}
