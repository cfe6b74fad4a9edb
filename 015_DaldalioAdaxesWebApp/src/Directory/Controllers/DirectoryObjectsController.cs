/*
 * Web API controller under "api/directoryObjects" that searches, reads, creates, deletes and
 * modifies directory objects, and resolves an object key to its GUID. Each write action first asks
 * the configuration restrictor whether the operation (and, for create and modify, the object type
 * or each property) is allowed. It then normalizes the property modifications through the preparer
 * and resolves the target or parent object. Finally it wraps the request in an operation object
 * that the shared operation executor runs. Create also appends default userAccountControl or
 * groupType modifications, depending on the object type and the parent's directory type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Adsi.Exceptions;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	[RoutePrefix("api/directoryObjects")]
	public class DirectoryObjectsController : DirectoryObjectOperationsController
	{
		/// <summary>
		/// Matched case-insensitively against the GET search "filter" parameter; any other
		/// non-empty filter text is treated as an advanced criteria string.
		/// </summary>
		private const string FilterTotpEnrolledAccounts = "TotpEnrolledAccounts";
		private const string FilterLockedOutAccounts = "LockedOutAccounts";

		/// <summary>
		/// Standard Active Directory userAccountControl bits, combined with bitwise OR into values
		/// and masks below.
		/// </summary>
		private const int UacAccountDisable = 0x0002;
		private const int UacPasswordNotRequired = 0x0020;
		private const int UacNormalAccount = 0x0200;
		private const int UacWorkstationTrustAccount = 0x1000;
		private const int UacServerTrustAccount = 0x2000;
		/// <summary>
		/// unchecked is needed because 0x80000002 exceeds int.MaxValue; the cast keeps the bit
		/// pattern, giving the negative value -2147483646 (global scope plus security-enabled).
		/// </summary>
		private const int GlobalSecurityGroupType = unchecked((int)0x80000002);

		private readonly UserImageProperties userImageProperties;
		private readonly IDirectorySchemaOps schemaOps;
		private readonly IResourceProvider resourceProvider;
		private readonly DirectoryPropertyModificationPreparer modificationPreparer;
		private readonly CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory;
		private readonly IDirectorySearcherFactory directorySearcherFactory;

		/// <summary>
		/// Every dependency is checked for null before assignment, so a misconfigured container
		/// fails when the controller is constructed rather than on the first request.
		/// </summary>
		public DirectoryObjectsController(
			IDirectoryObjectProvider directoryObjectProvider,
			IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor,
			UserImageProperties userImageProperties,
			IDirectorySchemaOps schemaOps,
			IResourceProvider resourceProvider,
			CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory,
			DirectoryPropertyModificationPreparer modificationPreparer,
			IDirectorySearcherFactory directorySearcherFactory) :
			base(directoryObjectProvider, configurationRestrictor, operationExecutor)
		{
			ExceptionHelper.ThrowIfNull(userImageProperties, nameof(userImageProperties));
			ExceptionHelper.ThrowIfNull(schemaOps, nameof(schemaOps));
			ExceptionHelper.ThrowIfNull(resourceProvider, nameof(resourceProvider));
			ExceptionHelper.ThrowIfNull(modificationPreparer, nameof(modificationPreparer));
			ExceptionHelper.ThrowIfNull(createObjectParamsFactory, nameof(createObjectParamsFactory));
			ExceptionHelper.ThrowIfNull(directorySearcherFactory, nameof(directorySearcherFactory));

			this.userImageProperties = userImageProperties;
			this.schemaOps = schemaOps;
			this.resourceProvider = resourceProvider;
			this.modificationPreparer = modificationPreparer;
			this.createObjectParamsFactory = createObjectParamsFactory;
			this.directorySearcherFactory = directorySearcherFactory;
		}

		/// <summary>
		/// Query-string form of search: it builds a SearchDirectoryObjectsRequest and delegates to
		/// the POST overload, so both routes share scope building and error mapping.
		/// </summary>
		[HttpGet]
		[Route("search")]
		public Task<DirectoryObjectDto[]> SearchDirectoryObjects(
			DirectoryObjectKey baseObject = null,
			bool oneLevel = false,
			string filter = null,
			[FromUri] DirectoryObjectFetchParametersClientData select = null,
			int sizeLimit = 0)
		{
			var request = new SearchDirectoryObjectsRequest
			{
				BaseObject = baseObject,
				OneLevel = oneLevel,
				Select = select,
				SizeLimit = sizeLimit
			};

			// A null or empty filter leaves both Criteria and Scope unset. For example, filter
			// "lockedoutaccounts" matches the second branch despite the different case.
			if (!string.IsNullOrEmpty(filter))
			{
				if (filter.Equals(FilterTotpEnrolledAccounts, StringComparison.OrdinalIgnoreCase))
				{
					request.Scope = SearchDirectoryObjectsRequestScope.TotpEnrolledAccounts;
				}
				else if (filter.Equals(FilterLockedOutAccounts, StringComparison.OrdinalIgnoreCase))
				{
					request.Criteria = Criteria.Create("adm-SearchAttrLockout", true, "user").ToDto();
				}
				else
				{
					// Only reached for text that is neither named filter; the raw filter goes to
					// CreateAdvanced unchanged.
					request.Criteria = Criteria.CreateAdvanced(filter, "*").ToDto();
				}
			}

			return SearchDirectoryObjects(request);
		}

		[HttpPost]
		[Route("search")]
		public async Task<DirectoryObjectDto[]> SearchDirectoryObjects(SearchDirectoryObjectsRequest request)
		{
			// A missing body gets the same null check as a request built by the GET overload.
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			var scope = CreateSearchScope(request);
			var createParams = BuildCreateDirectoryObjectParameters(this.createObjectParamsFactory, request.Select);

			try
			{
				// SizeLimit is passed straight to the searcher; a DirectoryObjectNotFoundException
				// raised while searching, such as for a base object that cannot be found, is
				// surfaced as ItemNotFoundException instead.
				return await ExecuteDirectorySearcher(
					this.directorySearcherFactory.CreateSearcher(scope, createParams), request.SizeLimit);
			}
			catch (DirectoryObjectNotFoundException ex)
			{
				throw new ItemNotFoundException(ex.Message);
			}
		}

		[HttpGet]
		[Route("")]
		public Task<DirectoryObjectDto> GetObject(DirectoryObjectKey directoryObject, [FromUri] DirectoryObjectFetchParametersClientData fetchParametersData)
		{
			// The null check reports the argument as "key" rather than the parameter name.
			EnsureThatNotNull(directoryObject, "key");
			return base.GetObject(directoryObject, fetchParametersData, this.createObjectParamsFactory);
		}

		/// <summary>
		/// Checks run in a fixed order: the general create permission, the permission for this
		/// object type, property preparation, and then the schema check that the type is a
		/// structural class.
		/// </summary>
		[HttpPost]
		[Route("")]
		public async Task<OperationResult> CreateObject(CreateDirectoryObjectRequest request)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));

			EnsureOperationIsAllowed(this.ConfigurationRestrictor.Create);

			if (!this.ConfigurationRestrictor.Create.IsAllowedFor(request.ObjectType))
				throw new ActionNotAllowedException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCreateObjectOfTypeTemplate, request.ObjectType));

			request.Properties = this.modificationPreparer.Prepare(request.Properties);

			string caption;
			try
			{
				// GetObjectClass is called with false; an unknown type raises
				// DirectorySchemaItemNotFoundException, which becomes InvalidRequestException. A
				// known but non-structural class is rejected the same way.
				var objectClass = this.schemaOps.GetObjectClass(request.ObjectType, false);

				if (objectClass.Kind != ObjectClassKind.Structural)
					throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCreateObjectTypeNotStructural, request.ObjectType));

				// caption holds the class's RDN attribute name, used to pick the new object's name
				// out of the submitted properties.
				caption = objectClass.RdnAttribute.ItemName;
			}
			catch (DirectorySchemaItemNotFoundException ex)
			{
				throw new InvalidRequestException(ex.Message);
			}

			var objectName = string.Empty;

			// Only the first matching property's first value is used. For example, with RDN
			// attribute "cn" and a property cn = ["Jane"], objectName is "Jane"; with no match it
			// stays the empty string, and a non-string value throws InvalidCastException.
			foreach (var p in request.Properties)
			{
				if (caption.Equals(p.PropertyName, StringComparison.OrdinalIgnoreCase) && p.Values.Length != 0)
				{
					objectName = (string)p.Values[0];
					break;
				}
			}

			// Copied into a list so defaults can be appended; the modification objects themselves
			// are shared with request.Properties.
			var propertiesList = request.Properties.ToList();
			var createIn = await this.GetDirectoryObjectAsync(request.CreateIn);

			// Object types are compared case-insensitively; types other than computer, user,
			// inetOrgPerson and group get no defaults.
			if (StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "computer"))
			{
				SetDefaultComputerModifications(request, propertiesList);
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "user") ||
			         StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "inetOrgPerson"))
			{
				SetDefaultUserModifications(propertiesList, createIn.DirectoryType);
			}
			else if (StringComparer.OrdinalIgnoreCase.Equals(request.ObjectType, "group"))
			{
				SetDefaultGroupModifications(propertiesList, createIn.DirectoryType);
			}

			// The parent container key fills the DirectoryObject slot of the modification request;
			// the new object's name and type travel separately to the operation.
			var modificationRequest = new ModifyDirectoryObjectRequest(request.CreateIn, propertiesList.ToArray(), request.M365, request.Photo, request.MembershipTypeInfo);
			var operation = new CreateDirectoryObjectOperation(createIn, modificationRequest, this.userImageProperties, objectName, request.ObjectType, this.schemaOps, this.resourceProvider);
			return await this.OperationExecutor.ExecuteOperationAsync(operation);
		}

		[HttpDelete]
		[Route("")]
		public async Task<OperationResult> DeleteObject(DirectoryObjectKey directoryObject)
		{
			// The key is checked before the delete permission, and the object is resolved before
			// the operation is built.
			EnsureThatNotNull(directoryObject, nameof(directoryObject));
			EnsureOperationIsAllowed(this.ConfigurationRestrictor.Delete);

			var directoryObjectInstance = await this.GetDirectoryObjectAsync(directoryObject);
			var deleteOperation = new DeleteDirectoryObjectOperation(directoryObjectInstance);

			return await this.OperationExecutor.ExecuteOperationAsync(deleteOperation);
		}

		[HttpPatch]
		[Route("")]
		public async Task<OperationResult> ModifyObject(ModifyDirectoryObjectRequest request)
		{
			// A null body throws ArgumentNullException with the localized message passed as its
			// parameter name.
			if (request == null)
				throw new ArgumentNullException(Strings.NoModificationsError);

			var restrictor = this.ConfigurationRestrictor;
			EnsureOperationIsAllowed(restrictor.Modify);

			request.Properties = this.modificationPreparer.Prepare(request.Properties);
			var instance = await this.GetDirectoryObjectAsync(request.DirectoryObject);
			var className = instance.Class;

			// Every property is checked before any work is done, and the first disallowed one
			// aborts the whole request; "name" gets the rename-specific message.
			foreach (var p in request.Properties)
			{
				if (!restrictor.Modify.IsPropertyModificationAllowed(className, p.PropertyName))
				{
					string message;

					if (StringComparer.OrdinalIgnoreCase.Equals(p.PropertyName, "name"))
					{
						// 'name' modification means renaming
						message = Strings.ErrorObjectCannotBeRenamed;
					}
					else
					{
						message = string.Format(CultureInfo.CurrentCulture, Strings.PropertyModificationNotAllowedTemplate, p.PropertyName);
					}

					throw new ActionNotAllowedException(message);
				}
			}

			// When the request does not already modify "name", the first property that matches the
			// class's RDN attribute is rewritten in place as a "name" modification with the same
			// type and values, which needs rename permission. Example: a user with RDN "cn" and cn
			// = ["New"] becomes name = ["New"].
			if (!IsPropertyNameModification(request.Properties))
			{
				// need to rename the object if a caption property is up for modification
				var objectClass = this.schemaOps.GetObjectClass(className, false);
				
				for (var i = 0; i < request.Properties.Length; i++)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(request.Properties[i].PropertyName, objectClass.RdnAttribute.ItemName))
					{
						if (!restrictor.Modify.IsPropertyModificationAllowed(className, "name"))
							throw new ActionNotAllowedException(Strings.ErrorObjectCannotBeRenamed);

						request.Properties[i] = new DirectoryPropertyModification(
							"name", request.Properties[i].PropertyType, request.Properties[i].Values);
						break;
					}
				}
			}

			// Microsoft 365 and membership-type sections each need their own permission, and are
			// checked only when present in the request.
			if (request.M365 != null && !restrictor.Modify.IsO365PropertiesModificationAllowed())
				throw Web.Common.Utils.ErrorUtils.CreateActionNotAllowedException(null, null);

			if (request.MembershipTypeInfo != null && !restrictor.Modify.IsMembershipTypePropertiesModificationAllowed())
				throw Web.Common.Utils.ErrorUtils.CreateActionNotAllowedException(null, null);

			// A NotSupportedException raised while building or executing the operation is reported
			// as HTTP 400 with the exception message.
			try
			{
				var modificationOperation = new ModifyDirectoryObjectOperation(instance, request, this.userImageProperties, this.schemaOps, this.resourceProvider);
				return await this.OperationExecutor.ExecuteOperationAsync(modificationOperation);
			}
			catch (NotSupportedException ex)
			{
				throw new WebApiException(ex.Message, HttpStatusCode.BadRequest);
			}
		}

		[HttpPost]
		[Route("convertObjectDnToGuid")]
		public async Task<Guid> ConvertObjectDnToGuid([FromBody] GetObjectGuidRequest request)
		{
			EnsureThatNotNull(request, nameof(request));

			// Fetched with null fetch parameters, since only the Guid of the returned object is
			// read.
			var directoryObject = await base.GetObject(request.DirectoryObject, null, this.createObjectParamsFactory);

			return directoryObject.Guid;
		}

		/// <summary>
		/// Returns true if any modification targets "name", in any case; an empty array gives
		/// false.
		/// </summary>
		private static bool IsPropertyNameModification(DirectoryPropertyModification[] modifications)
		{
			foreach (var mod in modifications)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(mod.PropertyName, "name"))
					return true;
			}

			return false;
		}

		private static void SetDefaultComputerModifications(CreateDirectoryObjectRequest createComputerModel, IList<DirectoryPropertyModification> properties)
		{
			// unicodePwd is appended only when a cn modification exists with at least one value;
			// the userAccountControl defaults below apply to every computer.
			if (createComputerModel.IsPreWindows2000Computer)
			{
				// for preWin2k computer we should set its password equal to lowercased common name
				var cnModification = properties.FirstOrDefault(x => x.PropertyName.Equals("cn", StringComparison.OrdinalIgnoreCase));

				if (cnModification != null)
				{
					var values = cnModification.Values;

					if (values != null && values.Length > 0)
					{
						// Example: cn "WS01" gives password "ws01". A value that is not a string
						// throws InvalidCastException here.
						var defaultPassword = ((string)values[0]).ToLowerInvariant();
						properties.Add(new DirectoryPropertyModification(
							"unicodePwd", DirectoryValueType.DirectoryString, new object[] { defaultPassword }));
					}
				}
			}

			EnsureUserAccountControlComputerFlagsSet(properties);
		}

		/// <summary>
		/// When no userAccountControl modification is supplied, one is added with value 0 and mask
		/// UacAccountDisable. For Active Directory, a single-valued userAccountControl then gets
		/// UacNormalAccount ORed in, so 0 becomes 0x200 (512).
		/// </summary>
		private static void SetDefaultUserModifications(IList<DirectoryPropertyModification> properties, DirectoryType directoryType)
		{
			var uac = properties.FirstOrDefault(x => x.PropertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase));

			if (uac == null)
			{
				var value = 0;
				uac = new DirectoryPropertyModification("userAccountControl", DirectoryValueType.DirectorySignedInteger, new object[] { value }, UacAccountDisable);
				properties.Add(uac);
			}

			if (directoryType == DirectoryType.ActiveDirectory && uac.Values.Length == 1)
			{
				// Mutates the value array in place, including one supplied by the client; a value
				// that is not a boxed int throws InvalidCastException.
				uac.Values[0] = (int)uac.Values[0] | UacNormalAccount;
			}
		}

		private static void SetDefaultGroupModifications(IList<DirectoryPropertyModification> properties, DirectoryType directoryType)
		{
			// groupType is added only for Active Directory and only when the client sent none, so
			// a client-supplied groupType is never altered.
			if (directoryType == DirectoryType.ActiveDirectory)
			{
				//if "groupType" is not set then add to modifications to set group as global security group
				var groupType = properties.FirstOrDefault(x => x.PropertyName.Equals("groupType", StringComparison.OrdinalIgnoreCase));

				if (groupType == null)
				{
					var value = GlobalSecurityGroupType;
					properties.Add(new DirectoryPropertyModification("groupType", DirectoryValueType.DirectorySignedInteger, new object[] { value }));
				}
			}
		}

		private static void EnsureUserAccountControlComputerFlagsSet(IList<DirectoryPropertyModification> properties)
		{
			// Need to set userAccountControl to "Workstation trust account" at least,
			// if client has failed to do so.

			var compUserAccountControlPartModification = properties.FirstOrDefault(
				x => x.PropertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase));
			int userAccountControlValue;
			int? userAccountControlMask;

			// No existing modification means value 0 with mask 0. IsAnyComputerFlagSet then skips
			// both bit checks and returns false, so a modification with value and mask 0x1020
			// (4128) is appended.
			if (compUserAccountControlPartModification == null)
			{
				userAccountControlValue = 0;
				userAccountControlMask = 0;
			}
			else
			{
				// An existing modification with no values, or a first value that is not an int, is
				// left as is and no default is added.
				if (compUserAccountControlPartModification.Values == null || compUserAccountControlPartModification.Values.Length == 0)
					return;

				try
				{
					userAccountControlValue = (int)compUserAccountControlPartModification.Values[0];
				}
				catch (InvalidCastException)
				{
					return;
				}

				userAccountControlMask = compUserAccountControlPartModification.Mask;
			}

			if (IsAnyComputerFlagSet(userAccountControlValue, userAccountControlMask))
				return;

			// A second userAccountControl modification is appended next to any existing one rather
			// than replacing it. Example: existing value 0x200 with no mask becomes an extra
			// modification with value 0x1220 and no mask.
			userAccountControlValue |= UacWorkstationTrustAccount | UacPasswordNotRequired;
			if (userAccountControlMask.HasValue)
			{
				properties.Add(new DirectoryPropertyModification("userAccountControl", DirectoryValueType.DirectorySignedInteger, new object[] { userAccountControlValue }, userAccountControlMask.Value | UacWorkstationTrustAccount | UacPasswordNotRequired));
			}
			else
			{
				properties.Add(new DirectoryPropertyModification("userAccountControl", DirectoryValueType.DirectorySignedInteger, new object[] { userAccountControlValue }));
			}
		}

		/// <summary>
		/// A trust-account bit counts only when there is no mask or the mask includes that bit.
		/// Example: value 0x1000 with mask 0x2 gives false, because the mask excludes 0x1000.
		/// </summary>
		private static bool IsAnyComputerFlagSet(int userAccountControlValue, int? userAccountControlMask)
		{
			if (!userAccountControlMask.HasValue || (userAccountControlMask.Value & UacServerTrustAccount) != 0)
			{
				if ((userAccountControlValue & UacServerTrustAccount) != 0)
					return true;
			}

			if (!userAccountControlMask.HasValue || (userAccountControlMask.Value & UacWorkstationTrustAccount) != 0)
			{
				if ((userAccountControlValue & UacWorkstationTrustAccount) != 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// With no base object the search covers everywhere. Otherwise it covers children of the
		/// base object, either one level or the whole subtree per OneLevel. The request's criteria
		/// are carried into either scope.
		/// </summary>
		private static CriteriaAwareScopeDto CreateSearchScope(SearchDirectoryObjectsRequest request)
		{
			CriteriaAwareScopeDto scope;

			if (request.BaseObject == null)
			{
				scope = new EverywhereScopeDto
				{
					Criteria = request.Criteria
				};
			}
			else
			{
				var scopeDto = new ChildObjectsScopeDto
				{
					BaseObject = request.BaseObject,
					Depth = request.OneLevel ? ChildObjectsScopeDepth.ChildLevel : ChildObjectsScopeDepth.Subtree,
					Criteria = request.Criteria
				};

				scope = scopeDto;
			}

			// The TOTP scope is expressed as an additional filter id layered on top of whichever
			// scope and criteria were chosen above.
			if (request.Scope == SearchDirectoryObjectsRequestScope.TotpEnrolledAccounts)
			{
				scope.AdditionalFilterId = SearchAdditionalFilterId.TotpEnrolledUsers;
			}

			return scope;
		}
	}
}
