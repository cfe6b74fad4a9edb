using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.App.Utils;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Exceptions;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api
{
	/// <summary>
	/// Modifies object properties
	/// </summary>
	public class ModifyDirectoryObjectRequest : ModifyDirectoryObjectRequestBase, IRequest<OperationResult>
	{
		/// <summary>
		/// Object whose properties to modify
		/// </summary>
		[Required]
		public DirectoryObjectKey DirectoryObject
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Provides an abstract implementation of <see cref="ModifyDirectoryObjectRequest"/> and <see cref="BulkModifyDirectoryObjectsRequest"/> DTO classes
	/// </summary>
	public abstract class ModifyDirectoryObjectRequestBase
	{
		/// <summary>
		/// Property mode - used to specify if properties to modify should be added, set or removed
		/// </summary>
		public DirectoryPropertyModificationDto[] Properties
		{
			get;
			set;
		}

		/// <summary>
		/// A Microsoft 365 properties modification to perform while modifying directory
		/// object
		/// </summary>
		[Obsolete("Add modifications to Properties for M365 related properties.")]
		public M365PropertiesModificationLegacyDto M365
		{
			get;
			set;
		}

		/// <summary>
		/// New object thumbnail photo
		/// </summary>
		public byte[] Photo
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Represents a handler for <see cref="ModifyDirectoryObjectRequest"/>
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<ModifyDirectoryObjectRequest, OperationResult>))]
	public class ModifyDirectoryObjectRequestHandler : AppDirectoryObjectRequestHandlerBase,
		IRequestHandler<ModifyDirectoryObjectRequest, OperationResult>
	{
		private readonly IDirectoryPropertyModificationPreparer modificationPreparer;

		public ModifyDirectoryObjectRequestHandler(IDirectoryObjectRequestHandlerContext context,
			IDirectoryPropertyModificationPreparer modificationPreparer)
			: base(context)
		{
			this.modificationPreparer = modificationPreparer;
		}

		/// <summary>
		/// The order matters: the restrictor is checked before any lookup, names are rewritten
		/// before the per-property checks, and the operation runs only after every property has
		/// passed.
		/// </summary>
		public async Task<OperationResult> Handle(ModifyDirectoryObjectRequest request,
			CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));
			IAppConfigurationRestrictor restrictor = ConfigurationRestrictor;
			EnsureOperationIsAllowed(restrictor.Modify);

			// A null Properties array is treated as no property changes, so a request carrying
			// only a photo or M365 data still runs.
			DirectoryPropertyModificationDto[] propModifications = request.Properties != null
				? await modificationPreparer.PrepareAsync(request.Properties)
				: Array.Empty<DirectoryPropertyModificationDto>();

			var targetObject = await GetDirectoryObjectAsync(request.DirectoryObject);
			string targetObjectClass = targetObject.Class;

			// Name modification is a special case because certian object types do not support name modification via LDAP
			// If name modification is requested, override it with the modification of the RDN attribute ('name' usually)
			// so that the operation end up using rename directory operation instead
			if (!HasPropertyNameModification(propModifications))
			{
				// With throwIfNotFound false an unknown class yields no exception here, yet
				// RdnAttribute is read below without a null check.
				ObjectClass objectSchema = Context.SchemaOps.GetObjectClass(targetObjectClass, throwIfNotFound: false);

				for (int i = 0; i < propModifications.Length; ++i)
				{
					// Only the first property matching the RDN attribute is rewritten, for example
					// "cn" on a class whose RDN is cn becomes "name"; the array is changed in
					// place.
					if (StringComparer.OrdinalIgnoreCase.Equals(propModifications[i].PropertyName,
						objectSchema.RdnAttribute.ItemName))
					{
						propModifications[i] = new DirectoryPropertyModificationDto("name",
							propModifications[i].PropertyType,
							(object[])propModifications[i].Values);
						break;
					}
				}
			}

			// Check if the modifications are allowed by configuration restrictor
			foreach (var modification in propModifications)
			{
				if (!restrictor.Modify.IsPropertyModificationAllowed(targetObjectClass, modification.PropertyName))
				{
					string errMsg;
					if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName, "name"))
					{
						errMsg = Strings.ErrorObjectCannotBeRenamed;
					}
					else
					{
						errMsg = string.Format(CultureInfo.CurrentCulture, Strings.PropertyModificationNotAllowedTemplate,
							modification.PropertyName);
					}

					throw new ActionNotAllowedException(errMsg);
				}
			}

			var modifyParams = new ModifyDirectoryObjectOperationParams
			{
				Object = new DNDirectoryObjectKey(targetObject.GetObjectDN()),
				Properties = propModifications,
				Photo = request.Photo
			};

			// Legacy M365 changes are gated by a separate permission, and only when they are
			// present.
			if (request.M365 != null)
			{
				if (!restrictor.Modify.IsO365PropertiesModificationAllowed())
				{
					throw ErrorUtils.CreateActionNotAllowedException();
				}

				modifyParams.M365 = request.M365;
			}

			try
			{
				OperationResult result = await Context.OperationExecutor.ExecuteOperationAsync
					<ModifyDirectoryObjectOperationParams, ModifyDirectoryObjectOperation>(modifyParams);
				return result;
			}
			catch (NotSupportedException nse)
			{
				throw new InvalidRequestException(nse.Message);
			}
		}

		/// <summary>
		/// Case-insensitive check for an explicit "name" modification; an empty array returns
		/// false.
		/// </summary>
		private static bool HasPropertyNameModification(DirectoryPropertyModificationDto[] modifications)
		{
			foreach (DirectoryPropertyModificationDto m in modifications)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(m.PropertyName, "name"))
				{
					return true;
				}
			}

			return false;
		}
	}
}
