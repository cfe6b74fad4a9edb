namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary>
    /// Provides dynamic object factories configuration.
    /// </summary>
    public interface IProfileRegistrar
    {
        /// <summary>
        /// Gets the URI of the SPML profile configured by this
        /// <see cref="Daldalio.Spml2Library.Marshalling.IProfileRegistrar"/>.
        /// </summary>
        string ProfileUri { get; }

        /// <summary>
        /// Registers dynamic object factories for supported object types.
        /// </summary>
        /// <param name="objectFactory">
        /// The <see cref="Daldalio.Spml2Library.Marshalling.ObjectFactory"/> instance to
        /// configure.
        /// </param>
        void Register(ObjectFactory objectFactory);

        /// <summary>
        /// Unregisters dynamic object factories for supported object types.
        /// </summary>
        /// <param name="objectFactory">
        /// The <see cref="Daldalio.Spml2Library.Marshalling.ObjectFactory"/> instance to
        /// configure.
        /// </param>
        void Unregister(ObjectFactory objectFactory);
    }
}
