/*
 * Holds one shared set of collaborators that wrapper objects and their factory draw on: a service,
 * an object provider, a wrapper factory, converters, a logger, schema utilities, a searcher
 * factory and a directory object factory. The constructor rejects any null argument and stores the
 * rest as given. It also builds the directory object factory once, from the service and object
 * provider. Afterwards every property returns a stored value, except Schema, which is read from
 * the service on each access. Because all fields are readonly, a context never changes after
 * construction and can be handed to many wrappers.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Directory.Search;
using Daldalio.Adaxes.Web.Common.Parameters;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Core;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    /// <summary>
    /// По умолчанию - все необходимые параметры для создания классов, наследующихся от IAdmTopWrapper.
    /// Данный класс содержит уже созданные экземпляры таких классов.
    /// </summary>
    public class AdmTopWrapperContext
    {
        /// <summary>
        /// Takes nine arguments; eight are kept as they are, while directoryObjectFactoryCreator is
        /// only invoked once here and is never stored.
        /// </summary>
        public AdmTopWrapperContext(IAdaxesService service, 
                                    IAdmObjectProvider objectProvider,
                                    IAdmTopWrapperFactory admTopWrapperFactory,
                                    IAdsiConvert adsiConvert,
                                    ILogger logger,
                                    Func<IAdaxesService
                                         , IAdmObjectProvider
                                         , IDirectoryObjectFactory> directoryObjectFactoryCreator,
                                    IDirectorySchemaUtils schemaUtils,
                                    Func<IAdmDirectorySearcher2, IDirectorySearcher> searcherFactory,
                                    IParameterConvert parameterConvert)
        {
            // Arguments are checked in parameter order, so when several are null the exception
            // names the first of them; nothing is assigned until every check passes.
            if (service == null)
                throw new ArgumentNullException("service");
            if (objectProvider == null)
                throw new ArgumentNullException("objectProvider");
            if (admTopWrapperFactory == null)
                throw new ArgumentNullException("admTopWrapperFactory");
            if (adsiConvert == null)
                throw new ArgumentNullException("adsiConvert");
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (directoryObjectFactoryCreator == null)
                throw new ArgumentNullException("directoryObjectFactoryCreator");
            if (schemaUtils == null)
                throw new ArgumentNullException("schemaUtils");
            if (searcherFactory == null)
                throw new ArgumentNullException("searcherFactory");
            if (parameterConvert == null)
                throw new ArgumentNullException("parameterConvert");
            
            this.service = service;
            this.objectProvider = objectProvider;
            this.admTopWrapperFactory = admTopWrapperFactory;
            this.adsiConvert = adsiConvert;
            this.logger = logger;
            // The creator runs with the already validated service and objectProvider, so the
            // resulting factory works against the same service and provider this context exposes;
            // whatever it returns, including null, is stored without a check.
            directoryObjectFactory = directoryObjectFactoryCreator.Invoke(service, objectProvider);
            this.schemaUtils = schemaUtils;
            this.searcherFactory = searcherFactory;
            this.parameterConvert = parameterConvert;
        }

        /// <summary>
        /// Schema.
        /// </summary>
        public Interop.Adsi.Schema.IAdmServiceSchema Schema
        {
            // Not cached: each read goes to service.Schema, so it reflects whatever the service
            // returns at that moment.
            get { return service.Schema; }
        }

        /// <summary>
        /// Service.
        /// </summary>
        public IAdaxesService Service
        {
            get { return service; }
        }

        /// <summary>
        /// AdmObject provider.
        /// </summary>
        public IAdmObjectProvider ObjectProvider
        {
            get { return objectProvider; }
        }

        /// <summary>
        /// AdmTop wrapper factory.
        /// </summary>
        public IAdmTopWrapperFactory AdmTopWrapperFactory
        {
            get { return admTopWrapperFactory; }
        }

        /// <summary>
        /// Adsi convert utils.
        /// </summary>
        public IAdsiConvert AdsiConvert
        {
            get { return adsiConvert; }
        }

        /// <summary>
        /// Logger.
        /// </summary>
        public ILogger Logger
        {
            get { return logger; }
        }

        /// <summary>
        /// DirectoryObject factory.
        /// </summary>
        public IDirectoryObjectFactory DirectoryObjectFactory
        {
            get { return directoryObjectFactory; }
        }

        /// <summary>
        /// Schema utilities.
        /// </summary>
        public IDirectorySchemaUtils SchemaUtils
        {
            get { return schemaUtils; }
        }

        /// <summary>
        /// Factory of directory searcher inheritors.
        /// </summary>
        public Func<IAdmDirectorySearcher2, IDirectorySearcher> SearcherFactory
        {
            // Returns the delegate itself; callers invoke it to turn an IAdmDirectorySearcher2
            // into an IDirectorySearcher.
            get { return searcherFactory; }
        }

        /// <summary>
        /// Returns the converter given to the constructor, which cannot be null because the
        /// constructor rejects null.
        /// </summary>
        public IParameterConvert ParameterConvert
        {
            get { return parameterConvert; }
        }

        private readonly IAdaxesService service;
        private readonly IAdmObjectProvider objectProvider;
        private readonly IAdmTopWrapperFactory admTopWrapperFactory;
        private readonly IAdsiConvert adsiConvert;
        private readonly ILogger logger;
        /// <summary>
        /// The only field not passed in directly; the constructor builds it from
        /// directoryObjectFactoryCreator.
        /// </summary>
        private readonly IDirectoryObjectFactory directoryObjectFactory;
        private readonly IDirectorySchemaUtils schemaUtils;
        private readonly Func<IAdmDirectorySearcher2, IDirectorySearcher> searcherFactory;
        private readonly IParameterConvert parameterConvert;
    }
}
