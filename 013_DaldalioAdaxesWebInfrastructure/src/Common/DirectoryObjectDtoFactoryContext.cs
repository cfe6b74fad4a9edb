using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
	/// <summary>
	/// Bundles the services a directory object DTO factory needs, so the factory takes one
	/// dependency instead of nine. Every property is required and init-only, so an instance cannot
	/// be built with one missing or changed after construction.
	/// </summary>
	[ServiceRegistration]
	public class DirectoryObjectDtoFactoryContext
	{
		/// <summary>
		/// Sets an <see cref="IAdaxesService"/> object to use
		/// when constructing data transfer objects.
		/// </summary>
		public required IAdaxesService Service { get; init; }

		/// <summary>
		/// Sets an <see cref="IDirectoryObjectProvider"/> object to use
		/// when constructing data transfer objects.
		/// </summary>
		public required IDirectoryObjectProvider ObjectProvider { get; init; }

		/// <summary>
		/// Sets an <see cref="IDirectoryPropertyValueConverter"/> object to use
		/// when converting directory object's property values.
		/// </summary>
		public required IDirectoryPropertyValueConverter PropertyValueConverter { get; init; }

		/// <summary>
		/// Sets an <see cref="IBinaryUtils"/> object to use
		/// when converting directory object's property values.
		/// </summary>
		public required IBinaryUtils BinaryUtils { get; init; }

		/// <summary>
		/// Sets an <see cref="IAdsiConvert"/> object to use
		/// when converting directory object's property values.
		/// </summary>
		public required IAdsiConvert AdsiConvert { get; init; }

		/// <summary>
		/// Sets an <see cref="IDisplayNameUtils"/> object to use
		/// when constructing directory object's display name.
		/// </summary>
		public required IDisplayNameUtils FormatUtils { get; init; }

		/// <summary>
		/// Sets an <see cref="IResourceProvider"/> object to use
		/// when constructing directory object DTO.
		/// </summary>
		public required IResourceProvider ResourceProvider { get; init; }

		/// <summary>
		/// Sets an <see cref="IDirectoryPropertiesClientPreparer"/> object
		/// to use to convert directory objects properties to client-side model
		/// and to prepare client-side set of properties.
		/// </summary>
		public required IDirectoryPropertiesClientPreparer PropertiesPreparer { get; init; }

		/// <summary>
		/// Sets a set of <see cref="IDirectoryObjectDtoCreationHook"/> objects to use
		/// when creating directory object DTO.
		/// </summary>
		public required IEnumerable<IDirectoryObjectDtoCreationHook> CreationHooks { get; init; }
	}
}
