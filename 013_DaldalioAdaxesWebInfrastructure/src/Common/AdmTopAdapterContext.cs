/*
 * Bundles the collaborators that directory-object adapters such as BaseAdmTopAdapter need into one
 * object, on top of the logger and ADSI converter kept by the base context. The constructor throws
 * ArgumentNullException for each dependency it checks and stores them. It builds the DTO factory
 * itself by calling the supplied delegate with this context's service and object provider, which
 * ties the factory to the same service as the context. All members are read-only properties that
 * stay fixed after construction.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Infrastructure.Directory.Search;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using System;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    [ServiceRegistration]
    public class AdmTopAdapterContext : AdsiAdapterContext
    {
        /// <summary>
        /// Adapters use this to build other adapter types over the same ADSI object, as
        /// BaseAdmTopAdapter.As does.
        /// </summary>
        private readonly IAdmTopAdapterCreator objectCreator;
        private readonly IDirectoryObjectProvider directoryObjectProvider;
        private readonly DirectorySearcherCreator searcherCreator;
        private readonly IAdaxesService service;
        private readonly IDirectoryObjectDtoFactory dtoFactory;
        private readonly IDisplayNameUtils formatUtils;
        private readonly IDirectorySchemaOps schemaOps;
        /// <summary>
        /// Turns raw ADSI property values into DTO values when adapters read properties with
        /// conversion switched on.
        /// </summary>
        private readonly IDirectoryPropertyValueConverter propertyValueConverter;

        public AdmTopAdapterContext(
            IAdmTopAdapterCreator objectCreator,
            IDirectoryObjectProvider directoryObjectProvider,
            DirectorySearcherCreator searcherCreator,
            IAdaxesService service,
            Func<IAdaxesService, IDirectoryObjectProvider, IDirectoryObjectDtoFactory> dtoFactoryCreator,
            IDisplayNameUtils formatUtils,
            IDirectorySchemaOps schemaOps,
            IDirectoryPropertyValueConverter propertyValueConverter,
            ILogger logger,
            IAdsiConvert adsiConvert)
            : base(logger, adsiConvert)
        {
            if (objectCreator is null)
                throw new ArgumentNullException(nameof(objectCreator));
            if (directoryObjectProvider is null)
                throw new ArgumentNullException(nameof(directoryObjectProvider));
            if (searcherCreator is null)
                throw new ArgumentNullException(nameof(searcherCreator));
            if (service is null)
                throw new ArgumentNullException(nameof(service));
            if (dtoFactoryCreator is null)
                throw new ArgumentNullException(nameof(dtoFactoryCreator));
            if (formatUtils is null)
                throw new ArgumentNullException(nameof(formatUtils));
            if (schemaOps is null)
                throw new ArgumentNullException(nameof(schemaOps));
            if (propertyValueConverter is null)
                throw new ArgumentNullException(nameof(propertyValueConverter));

            this.objectCreator = objectCreator;
            this.directoryObjectProvider = directoryObjectProvider;
            this.searcherCreator = searcherCreator;
            this.service = service;
            // The delegate is called once, here, with this context's service and provider. Only
            // its result is kept, so every reader of DtoFactory shares one factory bound to that
            // service.
            this.dtoFactory = dtoFactoryCreator(service, directoryObjectProvider);
            this.formatUtils = formatUtils;
            this.schemaOps = schemaOps;
            this.propertyValueConverter = propertyValueConverter;
        }

        public IAdmTopAdapterCreator ObjectCreator => objectCreator;
        public IDirectoryObjectProvider DirectoryObjectProvider => directoryObjectProvider;
        public DirectorySearcherCreator SearcherCreator => searcherCreator;
        public IAdaxesService Service => service;
        public IDirectoryObjectDtoFactory DtoFactory => dtoFactory;
        public IDisplayNameUtils FormatUtils => formatUtils;
        public IDirectorySchemaOps SchemaOps => schemaOps;
        public IDirectoryPropertyValueConverter PropertyValueConverter => propertyValueConverter;
    }
}
