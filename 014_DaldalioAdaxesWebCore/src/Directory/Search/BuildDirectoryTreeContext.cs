/*
 * Bundles the directory searcher factory, DTO parameter factory, object provider, display-name
 * utilities and search session manager into one registered service. Code that builds directory
 * trees can then take a single dependency. Each value is fixed at construction and exposed
 * read-only.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search {
	[ServiceRegistration]
	public class BuildDirectoryTreeContext {
		public IDirectorySearcherFactory SearcherFactory {
			get;
		}
		
		public CreateDirectoryObjectDtoParametersFactory CreateDirectoryObjectParamsFactory {
			get;
		}
		
		public IDirectoryObjectProvider ObjectProvider {
			get;
		}
		
		public IDisplayNameUtils DisplayNameUtils {
			get;
		}
		
		public IDirectorySearchSessionManager SessionManager {
			get;
		}

		/// <summary>
		/// Arguments are stored as given, with no null checks.
		/// </summary>
		public BuildDirectoryTreeContext(
			IDirectorySearcherFactory searcherFactory,
			CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory,
			IDirectoryObjectProvider objectProvider,
			IDisplayNameUtils displayNameUtils,
			IDirectorySearchSessionManager sessionManager
			) {
			SearcherFactory = searcherFactory;
			CreateDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
			ObjectProvider = objectProvider;
			DisplayNameUtils = displayNameUtils;
			SessionManager = sessionManager;
		}
	}
}
