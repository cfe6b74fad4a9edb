using System;
using Daldalio.Spml2Library.Marshalling;
using Daldalio.Spml2Library.Profiles.Dsml;
using Daldalio.Spml2Library.Profiles.Dsml.Schema;

namespace Daldalio.Spml2Library.Profiles
{
    /// <summary>
    /// Registers the DSML profile.
    /// </summary>
    public class DsmlProfileRegistrar : ProfileRegistrar
    {
        /// <summary>
        /// One resolver instance of each kind is kept so Unregister removes the exact objects
        /// Register added.
        /// </summary>
        private DsmlObjectTypeResolver dsmlObjectTypeResolver;
        private DsmlOceObjectTypeResolver dsmlOceObjectTypeResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmlProfileRegistrar"/> class.
        /// </summary>
        public DsmlProfileRegistrar()
        {
            this.dsmlObjectTypeResolver = new DsmlObjectTypeResolver();
            this.dsmlOceObjectTypeResolver = new DsmlOceObjectTypeResolver();
        }

        /// <summary>
        /// Gets the profile identifier.
        /// </summary>
        /// <value>Original SPML 2 profile identifier: urn:oasis:names:tc:SPML:2:0:DSML</value>
        public override string ProfileUri
        {
            get { return "urn:oasis:names:tc:SPML:2:0:DSML"; }
        }

        /// <summary>
        /// Registers the profile object types.
        /// </summary>
        /// <param name="objectFactory">The object factory to register types in.</param>
        public override void Register(ObjectFactory objectFactory)
        {
            if (objectFactory == null)
            {
                throw new ArgumentNullException("objectFactory");
            }
            // Both resolvers are added together so the profile's filter and object types resolve
            // as a pair.
            objectFactory.AddResolver(this.dsmlObjectTypeResolver);
            objectFactory.AddResolver(this.dsmlOceObjectTypeResolver);
        }

        /// <summary>
        /// Unregisters the profile object types.
        /// </summary>
        /// <param name="objectFactory">The object factory to unregister types from.</param>
        public override void Unregister(ObjectFactory objectFactory)
        {
            if (objectFactory == null)
            {
                throw new ArgumentNullException("objectFactory");
            }
            // Removal uses the same instances created in the constructor; resolvers added by
            // another registrar instance are not affected.
            objectFactory.RemoveResolver(this.dsmlObjectTypeResolver);
            objectFactory.RemoveResolver(this.dsmlOceObjectTypeResolver);
        }
    }
}
