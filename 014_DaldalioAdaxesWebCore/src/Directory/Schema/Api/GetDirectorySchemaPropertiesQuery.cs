/*
 * Builds a filtered, sorted list of attribute DTOs from the directory schema. If the request leads
 * to no object-class list, every schema attribute is filtered and returned. Otherwise, for each
 * class that matches the requested directory type, the attribute names of its Azure AD and
 * on-premises schemas are merged. Each name is evaluated once through a shared dictionary, and its
 * DTO collects directory flags from every class that has it. Display names are narrowed to a
 * class-specific one when every class agrees. Both paths finish by sorting with
 * DirectoryPropertyComparer and the nested adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api
{
	public class GetDirectorySchemaPropertiesRequest : IRequest<IList<DirectorySchemaPropertyDto>>
	{
		/// <summary>
		/// None means both on-premises and Azure AD for the directory-type resolution in Handle.
		/// IsPropertyMatchFilter, however, receives the raw value.
		/// </summary>
		public DirectoryTypes DirectoryType { get; set; } 
		public bool CanBeColumn { get; set; }
		public bool CanWriteOnCreate { get; set; }
		public bool CanWrite { get; set; }
		public bool ExcludeAdaxesCustom { get; set; }
		public bool ExcludeAdaxesCalculated { get; set; }

		/// <summary>
		/// Attribute names to drop, matched ignoring case.
		/// </summary>
		public CommaSeparatedStringCollection PropertiesToExclude { get; set; }
		public CommaSeparatedStringCollection ObjectTypes { get; set; }
		/// <summary>
		/// When non-empty, only attributes whose value type is listed are kept. Null or empty
		/// disables this filter.
		/// </summary>
		public DirectoryPropertyTypeCollection TypesToInclude { get; set; }
		/// <summary>
		/// When non-empty, attributes whose value type is listed are dropped. This check runs
		/// before TypesToInclude, so a type present in both lists is excluded.
		/// </summary>
		public DirectoryPropertyTypeCollection TypesToExclude { get; set; }
	}


	[ServiceRegistration(typeof (IRequestHandler<GetDirectorySchemaPropertiesRequest, IList<DirectorySchemaPropertyDto>>))]
	public class GetDirectorySchemaPropertiesRequestHandler : IRequestHandler<GetDirectorySchemaPropertiesRequest, IList<DirectorySchemaPropertyDto>>
	{
		private readonly IDirectorySchemaOps schemaOps;
		private readonly IHostApplicationRestrictions appRestrictor;


		public GetDirectorySchemaPropertiesRequestHandler(IDirectorySchemaOps schemaOps, IHostApplicationRestrictions appRestrictor)
		{
			this.schemaOps = schemaOps ?? throw new ArgumentNullException("schemaOps");
			this.appRestrictor = appRestrictor ?? throw new ArgumentNullException("appRestrictor");
		}


		public Task<IList<DirectorySchemaPropertyDto>> Handle(GetDirectorySchemaPropertiesRequest request, CancellationToken cancellationToken)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			var propertiesList = new List<DirectorySchemaPropertyDto>();

			IList<ObjectClass> objectTypes = null;
			// On this branch objectTypes is always a list, never null. Column requests therefore
			// never take the all-attributes path, and if no readable class remains the result is
			// empty.
			if (request.CanBeColumn)
			{
				// If filtering is done for object columns, take only object classes that can be columns and ignore empty list, if present. (RT #33140)
				if (request.ObjectTypes == null || request.ObjectTypes.Count == 0)
				{
					// No explicit object types specified
					// Take all object types registered in schema.
					objectTypes = GetAllReadableObjectTypes();
				}
				else
				{
					// Explicit object types are specified
					objectTypes = GetObjectTypes(request.ObjectTypes, objectClass => appRestrictor.IsObjectTypeReadable(objectClass.Name));
				}
			}
			else
			{
				// If filtering is done for sysinfo, take just object classes without any filter.

				// Explicit object classes are requested
				if (request.ObjectTypes is { Count: > 0 })
					objectTypes = GetObjectTypes(request.ObjectTypes);
				// else: no explicit object classes at all are requested
				// If so - don't care about specific object classes shipping object class attributes (RT #38279, RT #43239).
			}

			// Determine the requested directory type.
			DirectoryTypes requestedDirectoryType = DirectoryTypes.OnPremise|DirectoryTypes.AzureAD; // on-premises and Azure AD by default
			// Example: a request with DirectoryType None keeps OnPremise | AzureAD; a request with
			// AzureAD narrows to AzureAD alone.
			if (request.DirectoryType != DirectoryTypes.None)
				requestedDirectoryType = request.DirectoryType;

			// Did not pass any object type at all.
			if (objectTypes == null)
			{
				// No class list exists, so every schema attribute is checked against the request
				// filters. Each DTO keeps the full requested directory type.
				foreach (AttributeType attribute in schemaOps.GetAllAttributes())
				{
					if (IsPropertyMatchFilter(attribute, request))
					{
						DirectorySchemaPropertyDto propertyDto = CreatePropertyDto(attribute, requestedDirectoryType);
						propertiesList.Add (propertyDto);
					}
				}

				// The comparer is given the complete set of DTOs being sorted, along with the
				// adapter that supplies names, display names and weights.
				var propertiesComparer = new DirectoryPropertyComparer<DirectorySchemaPropertyDto>(new DirectoryPropertyComparerAdapter (), propertiesList.ToArray ());
				propertiesList.Sort(propertiesComparer);
				return Task.FromResult<IList<DirectorySchemaPropertyDto>> (propertiesList);
			}

			// Object types passed but list is empty
			if (objectTypes.Count == 0)
				return Task.FromResult<IList<DirectorySchemaPropertyDto>> (Array.Empty<DirectorySchemaPropertyDto> ());

			// Maps each attribute name already examined to its DTO. A null value marks a name that
			// was rejected, so later classes sharing that attribute skip the lookup and the
			// filter.
			var propertyDtoNames = new Dictionary<string, DirectorySchemaPropertyDto>(StringComparer.OrdinalIgnoreCase);
			foreach (ObjectClass objectClass in objectTypes)
			{
				// Resolve attribute dto for object class
				if ((requestedDirectoryType & objectClass.DirectoryType) == DirectoryTypes.None)
					continue;

				ISet<string> azureADProperties = null;
				// Each directory's attribute set is fetched only when that directory is requested;
				// the other set stays null.
				if ((requestedDirectoryType & DirectoryTypes.AzureAD) != 0)
					azureADProperties = schemaOps.GetObjectClassAttributes (objectClass.Name, QueryAttributeOptions.GetEverything, DirectoryTypes.AzureAD);
				
				ISet<string> onPremiseProperties = null;
				if ((requestedDirectoryType & DirectoryTypes.OnPremise) != 0)
					onPremiseProperties = schemaOps.GetObjectClassAttributes (objectClass.Name, QueryAttributeOptions.GetEverything, DirectoryTypes.OnPremise);

				// Names common to both sets are examined once per class; the comparison ignores
				// case.
				var nonDuplicatedPropertyNames = new HashSet<string> (StringComparer.OrdinalIgnoreCase);
				if (azureADProperties != null)
					nonDuplicatedPropertyNames.UnionWith (azureADProperties);
				if (onPremiseProperties != null)
					nonDuplicatedPropertyNames.UnionWith (onPremiseProperties);

				foreach (var attributeName in nonDuplicatedPropertyNames)
				{
					DirectorySchemaPropertyDto propertyDto;

					// DTO resolved
					if (propertyDtoNames.TryGetValue(attributeName, out propertyDto))
					{
						// An accepted DTO gains the flags this class adds. Example: an attribute
						// found only in class A's Azure AD set and then in class B's on-premises
						// set ends up as AzureAD | OnPremise.
						if (propertyDto != null)
							AddDirectoryType(propertyDto, azureADProperties, onPremiseProperties);
					}
					else
					{
						// The null placeholder goes in first, so the name counts as examined even
						// when it turns out unknown or filtered out.
						propertyDtoNames.Add(attributeName, null);
						AttributeType attribute = schemaOps.GetAttribute(attributeName, true);
						if (attribute != null)
						{
							if (IsPropertyMatchFilter(attribute, request))
							{
								DirectorySchemaPropertyDto newDto = CreatePropertyDto(attribute, requestedDirectoryType);
								// Reset it, so that it could be computed in inner AddDirectoryType call
								newDto.DirectoryType = DirectoryTypes.None;

								AddDirectoryType(newDto, azureADProperties, onPremiseProperties);
								// Every class in the request is checked here, not only the current
								// one.
								SetSpecificDisplayNameForProperty(newDto, objectTypes);

								propertiesList.Add(newDto);
								// Replaces the placeholder so later classes extend this DTO
								// instead of re-creating it.
								propertyDtoNames[attributeName] = newDto;
							}
						}
					}
				}
			}

			var adapter = new DirectoryPropertyComparerAdapter ();
			var comparer = new DirectoryPropertyComparer<DirectorySchemaPropertyDto>(adapter, propertiesList.ToArray());
			propertiesList.Sort(comparer);
			return Task.FromResult<IList<DirectorySchemaPropertyDto>>(propertiesList);
		}

		
		/// <summary>
		/// Every schema class the host application lets the user read, materialised into an array.
		/// </summary>
		private IList<ObjectClass> GetAllReadableObjectTypes()
		{
			return schemaOps.GetAllObjectClasses()
				.Where(type => appRestrictor.IsObjectTypeReadable(type.Name))
				.ToArray();
		}

		
		/// <summary>
		/// Resolves names in order and drops unknown ones. The optional predicate further limits
		/// which classes are kept, and a null predicate keeps every resolved class.
		/// </summary>
		private IList<ObjectClass> GetObjectTypes(IList<string> names, Func<ObjectClass, bool> predicate = null)
		{
			var objectTypes = new List<ObjectClass>(names.Count);
			foreach (string objectTypeName in names)
			{
				ObjectClass objectClass = schemaOps.GetObjectClass(objectTypeName, true);
				if (objectClass != null)
				{
					if (predicate == null || predicate(objectClass))
						objectTypes.Add(objectClass);
				}
			}
			return objectTypes;
		}

		
		/// <summary>
		/// Only adds flags and never clears any, so repeated calls across classes accumulate the
		/// union.
		/// </summary>
		private static void AddDirectoryType(DirectorySchemaPropertyDto propertyDto, ISet<string> azureADProperties, ISet<string> onPremiseProperties)
		{
			if (azureADProperties != null && azureADProperties.Contains (propertyDto.Name))
				propertyDto.DirectoryType |= DirectoryTypes.AzureAD;
			if (onPremiseProperties != null && onPremiseProperties.Contains (propertyDto.Name))
				propertyDto.DirectoryType |= DirectoryTypes.OnPremise;
		}
		
		
		/// <summary>
		/// Classes that give no friendly name are ignored. Example: if user and contact both give
		/// "Office", the DTO shows "Office". If one gives "Office" and the other "Location", the
		/// method returns and the generic name set at creation stays. If no class gives a name,
		/// nothing changes.
		/// </summary>
		private void SetSpecificDisplayNameForProperty(DirectorySchemaPropertyDto propertyDto, IList<ObjectClass> objectClasses)
		{
			// If have more than one object class mention this property and it has more than one display name,
			// do nothing - use generic display name
			string specificDisplayName = null;
			foreach (var objectClass in objectClasses)
			{
				string displayName = schemaOps.GetAttributeFriendlyName(propertyDto.Name, objectClass.Name);
				if (displayName != null)
				{
					if (specificDisplayName == null)
						specificDisplayName = displayName;
					if (!string.Equals (displayName, specificDisplayName, StringComparison.Ordinal))
						return;
				}
			}

			if (specificDisplayName != null)
				propertyDto.DisplayName = specificDisplayName;
		}
		
		
		/// <summary>
		/// The first failing check rejects the attribute. Write options come from
		/// request.DirectoryType as received, which may be None.
		/// </summary>
		private static bool IsPropertyMatchFilter(AttributeType attribute, GetDirectorySchemaPropertiesRequest request)
		{
			AttributeTypeOptions options  = attribute.GetOptionsFor(request.DirectoryType);
			if (request.PropertiesToExclude != null && request.PropertiesToExclude.Count > 0)
			{
				if (request.PropertiesToExclude.Contains(attribute.Name, StringComparer.OrdinalIgnoreCase))
					return false;
			}

			// Attributes that belong to no directory are always rejected.
			if (attribute.DirectoryType == DirectoryTypes.None)
				return false;

			// A specific directory type in the request keeps only attributes sharing at least one
			// flag with it.
			if (request.DirectoryType != DirectoryTypes.None && (attribute.DirectoryType & request.DirectoryType) == DirectoryTypes.None)
				return false;

			if (request.CanBeColumn && !attribute.CanBeColumn())
				return false;

			// CanWriteOnCreate and CanWrite each demand their own option bit, and each is checked
			// only when its flag is requested.
			if (request.CanWriteOnCreate && (options & AttributeTypeOptions.WriteOnCreate) == 0)
				return false;

			if (request.CanWrite && (options & AttributeTypeOptions.Write) == 0)
				return false;

			if (request.ExcludeAdaxesCustom && attribute.IsAdaxesCustom())
				return false;

			if (request.ExcludeAdaxesCalculated && attribute.IsAdaxesCalculated())
				return false;

			if (request.TypesToExclude is { Count: > 0 } && IsPropertyTypeAllowed(request.TypesToExclude, attribute.Syntax.GetValueType()))
				return false;

			if (request.TypesToInclude is { Count: > 0 } && !IsPropertyTypeAllowed(request.TypesToInclude, attribute.Syntax.GetValueType()))
				return false;

			return true;
		}


		private static bool IsPropertyTypeAllowed(DirectoryPropertyTypeCollection requestAllowedPropertyTypes, DirectoryValueType valueType)
		{
			return requestAllowedPropertyTypes.Contains(valueType);
		}


		private DirectorySchemaPropertyDto CreatePropertyDto(AttributeType attribute, DirectoryTypes directoryType)
		{
			return DirectorySchemaPropertyDto.Create(attribute, directoryType, schemaOps.GetAttributeFriendlyName(attribute.Name, null));
		}


		private class DirectoryPropertyComparerAdapter : IDirectoryPropertyComparerAdapter<DirectorySchemaPropertyDto>
		{
			public string GetName(DirectorySchemaPropertyDto property)
			{
				return property.Name;
			}

			public string GetDisplayName(DirectorySchemaPropertyDto property)
			{
				return property.DisplayName;
			}

			/// <summary>
			/// Visible-by-default properties weigh 10 when they are custom and 1 otherwise. All
			/// other properties weigh 20, and the comparer uses these weights when ordering.
			/// </summary>
			public int GetWeight(DirectorySchemaPropertyDto property)
			{
				if ((property.Options & DirectorySchemaPropertyOptions.VisibleByDefault) != 0)
					return property.IsAdaxesCustom() ? 10 : 1;
				else
					return 20;
			}
		}
	}
}
