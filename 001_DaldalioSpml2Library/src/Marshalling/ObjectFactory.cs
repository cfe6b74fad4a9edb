using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Configuration;
using Daldalio.Spml2Library.Messages;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary>Provides the means to create Message object instances based on <see cref="XmlReader"/> contents and <see cref="IObjectTypeResolver"/> implementations.</summary>
	public class ObjectFactory
    {
        private static ObjectFactory instance;

        /// <summary>
        /// Always consulted last, after every added resolver has returned null.
        /// </summary>
        private readonly IObjectTypeResolver defaultResolver;

        /// <summary>
        /// Used as its own lock object; order decides which resolver wins.
        /// </summary>
        private List<IObjectTypeResolver> resolvers = new List<IObjectTypeResolver>();

        private List<IProfileRegistrar> profileRegistrars = new List<IProfileRegistrar>();

        private static readonly object instanceSync = new object();

        /// <summary>Constrct new object.</summary>
        public ObjectFactory()
        {
            defaultResolver = new DefaultObjectTypeResolver();
            resolvers.Add(new OperationalNameValuePairObjectTypeResolver());
        }

        /// <summary>Gets singleton instance.</summary>
        /// <value>The instance.</value>
        public static ObjectFactory Instance 
		{
			get 
			{
				// Double-checked locking so that only one shared instance is ever created.
				if (instance == null)
				{
					lock(instanceSync) 
					{
						if (instance == null)
						{
							instance = new ObjectFactory();
						}
					}
				}

				return instance;
			}
		}

        /// <summary>Creates object instance by take an <see cref="XmlReader"/> instance as input.</summary>
        /// <param name="reader">The XmlReader instance. The reader must be positioned on the element.</param>
        /// <returns>The instance of the object. </returns>
		public object Create(XmlReader reader)
		{
		    if (reader == null) {
		        throw new ArgumentNullException("reader");
		    }

		    // Skips whitespace, comments and declarations so that LocalName and NamespaceURI
		    // belong to the element.
		    reader.MoveToContent();
			Type type = null;
			var localName = reader.LocalName;
			var namespaceUri = reader.NamespaceURI;

			try
			{
				// Held during resolution so that resolvers added or removed concurrently cannot
				// change the list mid-loop.
				lock (resolvers)
				{
					// The first non-null result wins, so resolvers added earlier take priority.
					for (int i = 0, count = resolvers.Count; i < count; i++)
					{
						type = resolvers[i].Resolve(localName, namespaceUri);
						if (type != null)
						{
							break;
						}
					}
				}

				if (type == null)
				{
					type = defaultResolver.Resolve(localName, namespaceUri);
				}

				// An element no resolver knows is either read as raw XML or rejected.
				if (type == null)
                {
                    // if oce-to-xml-strings was enabled hen we can process it as OpenContent elemenet
                    var oceToXmlStrAdapterEnabled = SpmlSettingsSection.ReadOnlyInstance.EnableOceToXmlStringsAdapter;
                    if (oceToXmlStrAdapterEnabled)
                    {
                        // Consumes the whole element, moving the reader past it.
                        var xml = reader.ReadOuterXml();
                        return new CustomOpenContentElement(xml);
                    }

                    // else ObjectFactory couldn't detect type and will throw an exception 
				}
			}
			catch (Spml2Exception e)
			{
				// Only Spml2Exception is wrapped; other exceptions from resolvers pass up
				// unchanged.
				throw new UnknownSpml2TypeException(
					ExceptionHelper.FormatMessage(Strings.ErrorUnknownSpmlTypeTemplate, localName, namespaceUri), e);
			}

			if (type == null)
			{
					throw new UnknownSpml2TypeException(
						ExceptionHelper.FormatMessage(Strings.ErrorUnknownSpmlTypeTemplate, localName, namespaceUri) );
			}

			// A new serializer is built for every call.
			var ser = new XmlSerializer(type);
			try
			{
				return ser.Deserialize(reader);
			}
			catch (Spml2Exception)
			{
				// Rethrown as it is so that it is not wrapped a second time below.
				throw;
			}
			catch (Exception e)
			{
				// XmlSerializer wraps errors in InvalidOperationException; the inner
				// Spml2Exception's message is used when it is the cause.
				var innerExceptionMessage = e.InnerException is Spml2Exception
												? e.InnerException.Message
												: e.Message;

				throw new Spml2Exception(ExceptionHelper.FormatMessage(Strings.ErrorFailedToDeserializeXmlResponseDocumentTemplate, innerExceptionMessage), e);
			}
		}

        /// <summary>Adds the resolver to the list of resolvers which are processed by <see cref="Create(XmlReader)"/> method</summary>
        /// <param name="resolver"><see cref="IObjectTypeResolver"/> instance.</param>
        public void AddResolver(IObjectTypeResolver resolver)
        {
            lock (resolvers)
            {
                resolvers.Add(resolver);
            }
        }

        /// <summary>Removes the resolver.</summary>
        /// <param name="resolver"><see cref="IObjectTypeResolver"/> instance</param>
        public bool RemoveResolver(IObjectTypeResolver resolver)
        {
            lock (resolvers)
            {
                return resolvers.Remove(resolver);
            }
        }

		/// <summary>Registers the profile. </summary>        
        /// <param name="profileRegistrar"> The profile registrar instance. </param>
        /// <returns> True if profile registrar was registered against object factory or false if asme profile registrar was earlier registered</returns>
		public bool RegisterProfileRegistrar(IProfileRegistrar profileRegistrar)
		{
            if (profileRegistrar == null)
            {
                throw new ArgumentNullException("profileRegistrar");
            }

            // By default a registrar counts as already registered when an existing one passes the
            // type check built from its runtime type.
            var typeChecker = new InstanceOfTypeChecker<IProfileRegistrar>(profileRegistrar.GetType());
            return RegisterProfileRegistrar(profileRegistrar, typeChecker.IsInstanceOfType);
		}

        /// <summary>Registers the <see cref="IProfileRegistrar"/> instance if there is no any registrar that satisfies <paramref name="condition"/></summary>
        /// <param name="profileRegistrar">The <see cref="IProfileRegistrar"/> instance.</param>
        /// <param name="condition">The predicate that checks whether instance has been registered</param>
        /// <returns>True if profile registrar was registered against object factory or false if there is any registrar that satisfies <paramref name="condition"/></returns>
        public bool RegisterProfileRegistrar(IProfileRegistrar profileRegistrar, Predicate<IProfileRegistrar> condition)
        {
            if (profileRegistrar == null)
            {
                throw new ArgumentNullException("profileRegistrar");
            }

            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            lock (profileRegistrars)
            {
                // Checking and adding under one lock stops two threads registering the same
                // profile twice.
                if (profileRegistrars.Exists(condition)) {
                    return false;
                }

                profileRegistrars.Add(profileRegistrar);
                // Register is called while the lock is held, after the registrar is already in the
                // list.
                profileRegistrar.Register(this);

                return true;
            }
        }

        /// <summary>Unregisters profile registrars that satisfy <paramref name="predicate"/>.</summary>
		/// <param name="predicate">The predicate that selects the registrars to unregister.</param>
		/// <returns>The number of removed profile registrars.</returns>
		/// <exception cref="ArgumentNullException"><c>predicate</c> is a <c>null</c> reference.</exception>
        public int UnregisterProfileRegistrars(Predicate<IProfileRegistrar> predicate)
        {
            if (predicate == null) {
                throw new ArgumentNullException("predicate");
            }

            lock (profileRegistrars)
            {
                // Matches are collected first so that Unregister runs on each before the list is
                // changed.
                var profileRegistrarsToUnregister = profileRegistrars.FindAll(predicate);
                foreach (var profileRegistrar in profileRegistrarsToUnregister) {
                    profileRegistrar.Unregister(this);
                }

                // RemoveAll applies the predicate again; the count comes from that second pass.
                return profileRegistrars.RemoveAll(predicate);
            }
        }

        /// <summary> Unregisters profile registrar with specified type</summary>
        /// <param name="registrarType">Type of ProfileRegistrar</param>
        /// <returns>The number of removed profile registrars.</returns>
        /// <exception cref="ArgumentNullException"><c>registrarType</c> is a <c>null</c> reference.</exception>
        public int UnregisterProfileRegistrars(Type registrarType)
        {
            if (registrarType == null) {
                throw new ArgumentNullException("registrarType");
            }

            var typeChecker = new InstanceOfTypeChecker<IProfileRegistrar>(registrarType);
            return UnregisterProfileRegistrars(typeChecker.IsInstanceOfType);
        }
    }
}
