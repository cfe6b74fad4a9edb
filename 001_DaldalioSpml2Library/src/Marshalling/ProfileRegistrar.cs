namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary>Profile registrar base class for ProfileRegistrar pattern.</summary>
	public abstract class ProfileRegistrar : IProfileRegistrar
	{
		/// <summary>Gets Profile uri.</summary>
		public abstract string ProfileUri
		{
			// Identifies the profile this registrar adds.
			get;
		}

        /// <summary>Registers ProfileRegistrar instance against specified <paramref name="objectFactory"/>.</summary>
        /// <param name="objectFactory">ObjectFactory instance where to register this ProfileRegistrar instance</param>
        public abstract void Register(ObjectFactory objectFactory);

		/// <summary>Unregisters ProfileRegistrar instance from <paramref name="objectFactory"/>.</summary>
		/// <param name="objectFactory">ObjectFactory instance where to unregister this ProfileRegistrar instance</param>
		public abstract void Unregister(ObjectFactory objectFactory);
	}
}
