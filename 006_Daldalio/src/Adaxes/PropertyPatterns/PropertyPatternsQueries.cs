/*
 * Finds the property pattern configuration objects that apply to one directory object, or to a
 * group of objects that share a type. It searches the backend PropertyPatterns container for
 * patterns whose primary or additional object type matches. Sorting them by adm-ObjectID can write
 * a new ID to patterns that lack one. It then keeps only the patterns whose activity scope covers
 * every target object. For a group, DirectoryObjectsInfo holds the target DNs and their common
 * normalized type, and lazily works out their directory types and the schema attributes allowed
 * for that type. The info overloads turn each kept pattern, with its items and constraints, into
 * info objects, dropping items whose attribute the type does not allow.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using IADsPropertyEntry = Daldalio.Adaxes.Interop.Adsi.Cache.IADsPropertyEntry;

namespace Daldalio.Adaxes.PropertyPatterns
{
	/// <summary>
	/// Provides methods for retrieving information about property patterns.
	/// </summary>
	internal static class PropertyPatternsQueries
	{
		/// <summary>
		/// Gets the list of effective property patterns for the specified directory object.
		/// </summary>
		/// <param name="obj">The directory object for which to retrieve the effective property patterns.</param>
		/// <returns>An array of property patterns (as <see cref="IAdmPropertyPatternInfo"/> objects) that can be applied to
		/// the specified object.</returns>
		public static IAdmPropertyPatternInfo[] GetEffectivePropertyPatternsInfo(IAdmObject obj)
		{
			// The extra attributes are the ones CreatePropertyPatternInfo reads;
			// adm-ActivityScopeItems is added inside the callee for scope filtering.
			ICollection<AdmSearchResult> searchResults = GetEffectivePropertyPatterns(obj, ["description", "adm-Enabled", "adm-ObjectType", "adm-AdditionalObjectType"]);

			// A one-DN info object, so items are checked against the schema of this object's
			// normalized class and its directory type is worked out from this DN alone.
			DirectoryObjectsInfo objectsInfo = new(
				NormalizeObjectType(AdsiHelper.GetObjectClassName(obj)),
				obj.ObjectInfo.Path.DN
			);
			// Capacity equals the number of kept patterns, since each one yields exactly one info
			// object.
			List<IAdmPropertyPatternInfo> result = new(searchResults.Count);

			foreach (AdmSearchResult searchResult in searchResults)
			{
				// Each pattern triggers its own item search and binds in
				// FetchPropertyPatternItems, so cost grows with the number of patterns.
				result.Add(CreatePropertyPatternInfo(searchResult, objectsInfo));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Gets the list of effective property patterns for group of directory objects represented by specified AD paths.
		/// </summary>
		/// <param name="objPaths">AD paths of the objects for which to retrieve the effective property patterns.</param>
		/// <returns>An array of property patterns (as <see cref="IAdmPropertyPatternInfo"/> objects) that can be applied to
		/// the specified objects.</returns>
		public static IAdmPropertyPatternInfo[] GetEffectivePropertyPatternsInfo(ICollection<AdsPath> objPaths)
		{
			// Null when the collection is empty, when nothing is found, or when the found objects
			// have different normalized types.
			DirectoryObjectsInfo objectsInfo = GetDirectoryObjectsInfo(objPaths);
			if (objectsInfo == null)
			{
				// No patterns apply to an empty or mixed selection, so callers get an empty array
				// rather than null.
				return [];
			}

			// The result is already limited to patterns whose scope contains every DN in
			// objectsInfo.
			IList<AdmSearchResult> searchResults = GetEffectivePropertyPatterns(objectsInfo, ["description", "adm-Enabled", "adm-ObjectType", "adm-AdditionalObjectType"]);
			List<IAdmPropertyPatternInfo> result = new(searchResults.Count);

			foreach (AdmSearchResult searchResult in searchResults)
			{
				result.Add(CreatePropertyPatternInfo(searchResult, objectsInfo));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Gets the list of effective property patterns for specific directory object.
		/// </summary>
		/// <param name="targetObj">The directory object for which to retrieve the effective property patterns.</param>
		/// <param name="propertiesToLoad">Names of property values that should be fetched together with the property patterns.</param>
		public static ICollection<AdmSearchResult> GetEffectivePropertyPatterns(IAdmObject targetObj, string[] propertiesToLoad)
		{
			// Check activity scope to select property patterns
			List<AdmSearchResult> propertyPatterns = GetPropertyPatterns(((IADs)targetObj).Class, AdsiHelper.MergeAttributeNames(propertiesToLoad, ["adm-ActivityScopeItems"]), true, true);
			// Walking backwards lets RemoveAt run without shifting entries still to be visited;
			// with three entries, removing index 2 leaves indexes 0 and 1 in place.
			for (int i = propertyPatterns.Count - 1; i >= 0; i--)
			{
				// A pattern without adm-ActivityScopeItems gets a null scope and is removed, so an
				// unscoped pattern applies to no object.
				ActivityScope activityScope = GetPropertyPatternActivityScope(propertyPatterns[i]);
				if (activityScope == null || !activityScope.IsInScope((IAdmTop)targetObj))
				{
					propertyPatterns.RemoveAt(i);
				}
			}

			// The same list GetPropertyPatterns built, so the adm-ObjectID order survives the
			// removals.
			return propertyPatterns;
		}

		/// <summary>
		/// Gets the list of effective property patterns for group of directory objects represented by specified AD paths.
		/// </summary>
		/// <param name="objPaths">AD paths of the objects for which to retrieve the effective property patterns.</param>
		/// <param name="propertiesToLoad">Names of property values that should be fetched together with the property patterns.</param>
		public static ICollection<AdmSearchResult> GetEffectivePropertyPatterns(ICollection<AdsPath> objPaths, string[] propertiesToLoad)
		{
			// Only null throws; an empty collection gives null info and therefore an empty list.
			ExceptionHelper.ThrowIfNull(objPaths, nameof(objPaths));

			// A null result from GetDirectoryObjectsInfo is handled by the private overload, which
			// returns an empty list.
			return GetEffectivePropertyPatterns(GetDirectoryObjectsInfo(objPaths), propertiesToLoad);
		}

		/// <summary>
		/// Gets list of property patterns for specified object type.
		/// </summary>
		/// <param name="objectType">The object type for which to retrieve the property patterns. Use empty string to
		/// retrieve all property patterns irregardless of their object types.</param>
		/// <param name="requiredAttributes">Names of attributes of Property Pattern that should be loaded for each returned item.
		/// Optional, can be null.</param>
		/// <param name="enabledOnly">Whether to retrieve only Enabled Property Patterns, or all of them (both enabled and disabled).</param>
		/// <param name="sort">Specifies whether to sort the list of Property Patterns ascending by creation date (whenCreated)</param>
		/// <returns>List of property patterns for specified object type, each item is represented by AdmSearchResult object.</returns>
		public static List<AdmSearchResult> GetPropertyPatterns(string objectType, string[] requiredAttributes, bool enabledOnly, bool sort)
		{
			// Types in treatAsUserObjectTypes are searched as "user"; for example
			// "adm-LinkedMailbox" becomes "user", so those mailboxes get the user patterns.
			objectType = NormalizeObjectType(objectType);

			// always required
			requiredAttributes = AdsiHelper.MergeAttributeNames(requiredAttributes, ["adm-ObjectID"]);

			// The search returns patterns in whenCreated ascending order, which is what callers
			// get when sort is false.
			List<AdmSearchResult> result = GetPropertyPatternsCore(objectType, requiredAttributes, enabledOnly);
			if (!sort)
			{
				return result;
			}

			// With sort true, the order comes from adm-ObjectID instead, and patterns without an
			// ID receive one first.
			return SortPropertyPatterns(result);
		}

		/// <summary>
		/// Shared by the path-based overloads; objectsInfo can be null when the paths did not
		/// resolve to one common type.
		/// </summary>
		private static IList<AdmSearchResult> GetEffectivePropertyPatterns(DirectoryObjectsInfo objectsInfo, string[] propertiesToLoad)
		{
			if (objectsInfo == null)
			{
				return [];
			}

			// Check activity scope to select property patterns
			List<AdmSearchResult> propertyPatterns = GetPropertyPatterns(objectsInfo.ObjectType, AdsiHelper.MergeAttributeNames(propertiesToLoad, ["adm-ActivityScopeItems"]), true, true);
			// Backward walk for the same reason as in the single-object overload: removals must
			// not skip entries.
			for (int i = propertyPatterns.Count - 1; i >= 0; i--)
			{
				ActivityScope activityScope = GetPropertyPatternActivityScope(propertyPatterns[i]);
				if (activityScope == null)
				{
					propertyPatterns.RemoveAt(i);
				}
				else
				{
					// Returns the DNs that belong to the scope, checked against the complete DN
					// list of the selection.
					ICollection<string> filteredDNs = activityScope.FilterByMembership(objectsInfo.ObjectDNs, ActivityScopeCalculationContext.Default);
					// All-or-nothing rule: with three DNs and only two in scope the counts are 3
					// and 2, so the pattern is dropped for the whole group.
					if (objectsInfo.ObjectDNs.Count != filteredDNs.Count) // there are objects not in the activity scope that the property pattern is defined for
					{
						propertyPatterns.RemoveAt(i);
					}
				}
			}

			return propertyPatterns;
		}

		/// <summary>
		/// Resolves the paths and checks that every DN-based result shares one normalized object
		/// class; the first such result seeds the info object.
		/// </summary>
		private static DirectoryObjectsInfo GetDirectoryObjectsInfo(ICollection<AdsPath> objPaths)
		{
			if (objPaths.Count == 0)
			{
				return null;
			}

			// Looks the objects up across forests, loading only objectClass, which item.ObjectType
			// is read from.
			List<AdmSearchResult> result = InterForestQueries.FindObjects(objPaths, ["objectClass"]);
			if (result.Count == 0)
			{
				return null;
			}

			DirectoryObjectsInfo objectsInfo = null;
			foreach (AdmSearchResult item in result)
			{
				// Results whose path is not DN-based are skipped, so they count neither in the
				// type check nor in the scope check.
				if (item.AdsPath.PathType == AdsPathType.DN)
				{
					string objectType = NormalizeObjectType(item.ObjectType);
					if (objectsInfo == null)
					{
						objectsInfo = new DirectoryObjectsInfo(objectType, item.AdsPath.DN);
					}
					else
					{
						// Compared after normalization and ignoring case, so a user and an
						// "adm-LinkedMailbox" both count as "user" and can be handled together.
						if (!StringComparer.OrdinalIgnoreCase.Equals(objectsInfo.ObjectType, objectType))
						{
							// A single mismatch discards the whole selection; callers then report
							// no patterns rather than patterns for some of the objects.
							return null; // object type mismatch
						}

						objectsInfo.ObjectDNs.Add(item.AdsPath.DN);
					}
				}
			}

			// Still null when none of the found results had a DN path.
			return objectsInfo;
		}

		private static string NormalizeObjectType(string objectType)
		{
			if (treatAsUserObjectTypes.Contains(objectType))
			{
				return "user";
			}

			return objectType;
		}

		private static List<AdmSearchResult> GetPropertyPatternsCore(string objectType, string[] requiredAttributes, bool enabledOnly)
		{
			// The object type must equal either the primary type or the additional type of the
			// pattern.
			CompoundCriteriaItem whereCriteria = new()
			{
				LogicalOperator = LogicalOperator.Or,
				Items =
					{
							new SimpleCriteriaItem() { Property = "adm-ObjectType", Operator = "eq", Values = { objectType } },
							new SimpleCriteriaItem() { Property = "adm-AdditionalObjectType", Operator = "eq", Values = { objectType } },
					}
			};

			SimpleCriteriaItem enabledOnlyCriteria = null;
			if (enabledOnly)
			{
				// The "ne false" test keeps every pattern whose adm-Enabled is not false.
				enabledOnlyCriteria = new SimpleCriteriaItem() { Property = "adm-Enabled", Operator = "ne", Values = { false } };
			}

			// The type filter is restricted to adm-PropertyPattern objects, and the enabled test
			// is joined with AND only when requested.
			Criteria criteria = new Criteria().AddType(
				"adm-PropertyPattern",
				enabledOnlyCriteria == null
					? whereCriteria
					: new CompoundCriteriaItem { LogicalOperator = LogicalOperator.And, Items = { whereCriteria, enabledOnlyCriteria } }
			);

			// Searches the backend PropertyPatterns container, sorted by creation time, and reads
			// all results into a list so callers can remove and sort entries.
			return DirectorySearcherBuilder
				.Default(BackendInfo.GetContainerPath("PropertyPatterns"))
				.Sort(new AdmSortOption("whenCreated", AdmSortDirection.Ascending))
				.AddPropertiesToLoad(requiredAttributes)
				.Criteria(criteria)
				.Build()
				.ToList();
		}

		/// <summary>
		/// Gives every pattern an adm-ObjectID, then orders the list by it, sorting in place and
		/// returning the same list.
		/// </summary>
		private static List<AdmSearchResult> SortPropertyPatterns(List<AdmSearchResult> searchResults)
		{
			List<AdmSearchResult> searchResultsToUpdate = null;
			foreach (AdmSearchResult searchResult in searchResults)
			{
				// Patterns lacking the ID are collected first, and the list is only created when
				// at least one is found.
				if (!searchResult.Properties.Contains("adm-ObjectID"))
				{
					searchResultsToUpdate ??= new List<AdmSearchResult>();
					searchResultsToUpdate.Add(searchResult);
				}
			}

			if (searchResultsToUpdate != null)
			{
				// Need to write ObjectID for the Property Patterns that do not have it yet
				foreach (AdmSearchResult searchResult in searchResultsToUpdate)
				{
					// Binds to the live pattern object so the new ID is stored in the directory,
					// not only in the search result.
					IADs propertyPatternObj = (IADs)AdmObjectBinder.BindToObject(searchResult.AdsPath);
					Guid newPropertyPatternId = Guid.NewGuid();

					// The GUID is stored as its 16-byte array form, and SetInfo commits it.
					propertyPatternObj.Put("adm-ObjectID", newPropertyPatternId.ToByteArray());
					propertyPatternObj.SetInfo();

					// The same bytes are added to the in-memory result so the comparer sees an ID
					// without a new search.
					searchResult.AddEx("adm-ObjectID", ADSTYPEENUM.ADSTYPE_OCTET_STRING, newPropertyPatternId.ToByteArray());
				}
			}

			// The relative order is defined by the by-ID comparer, not by creation time.
			searchResults.Sort(AdmSearchResultByObjectIdComparer.Instance);
			return searchResults;
		}

		private static ActivityScope GetPropertyPatternActivityScope(AdmSearchResult propertyPatternResult)
		{
			// No scope attribute means no ActivityScope, and both callers then drop the pattern.
			if (!propertyPatternResult.Properties.Contains("adm-ActivityScopeItems"))
			{
				return null;
			}

			// The attribute is multi-valued; each value is cast to string and passed in its stored
			// order.
			System.Collections.IList activityScopeItemsAttributes = propertyPatternResult.Properties["adm-ActivityScopeItems"].Values;
			string[] activityScopeItems = new string[activityScopeItemsAttributes.Count];
			for (int j = 0; j < activityScopeItemsAttributes.Count; j++)
			{
				activityScopeItems[j] = (string)activityScopeItemsAttributes[j];
			}

			return new ActivityScope(activityScopeItems);
		}

		private static IAdmPropertyPatternInfo CreatePropertyPatternInfo(AdmSearchResult searchResult, DirectoryObjectsInfo objectsInfo)
		{
			AdsPath containerPath = BackendInfo.GetContainerPath("PropertyPatterns");
			// The display name is derived from the pattern's DN relative to the PropertyPatterns
			// container DN.
			string displayName = DisplayNameBuilder.GetConfigObjectName(new DN(searchResult.AdsPath.DN), new DN(containerPath.DN));

			string description = null;
			if (searchResult.Properties.Contains("description"))
			{
				description = (string)searchResult.Properties["description"].Value;
			}

			// Treated as enabled when adm-Enabled is missing or null; disabled only when it holds
			// false.
			bool disabled = false;
			if (searchResult.Properties.Contains("adm-Enabled"))
			{
				AdmSearchResultProperty property = searchResult.Properties["adm-Enabled"];
				if (property.Value != null)
				{
					disabled = !(bool)property.Value;
				}
			}

			string objectType = null;
			if (searchResult.Properties.Contains("adm-ObjectType"))
			{
				objectType = (string)searchResult.Properties["adm-ObjectType"].Value;
			}

			string additionalObjectType = null;
			if (searchResult.Properties.Contains("adm-AdditionalObjectType"))
			{
				additionalObjectType = (string)searchResult.Properties["adm-AdditionalObjectType"].Value;
			}

			// The items are filtered by the target objects' allowed attributes, so the same
			// pattern can show different items for different types.
			List<IAdmPropertyPatternItemInfo> items = FetchPropertyPatternItems(searchResult.AdsPath, objectsInfo);

			return new AdmPropertyPatternInfo(
				displayName,
				description,
				disabled,
				objectType,
				additionalObjectType,
				items.ToArray()
			);
		}

		private static List<IAdmPropertyPatternItemInfo> FetchPropertyPatternItems(AdsPath propertyPatternPath, DirectoryObjectsInfo objectsInfo)
		{
			// Attribute-scoped search: it returns the objects referenced by the pattern's
			// adm-PropertyPatternItems attribute, loading what the item bind and info conversion
			// read.
			Adsi.Search.DirectorySearcher itemsSearcher = DirectorySearcherBuilder
				.Default(propertyPatternPath)
				.AttributeScope("adm-PropertyPatternItems")
				.AddPropertiesToLoad([
					"objectGuid",
					"objectClass",
					"adm-AttributeName",
					"adm-PropertyDefaultValue",
					"adm-PropertyDefaultValueType",
					"adm-GenerateDefaultValueDuringCreating",
					"adm-GenerateDefaultValueDuringEditing",
					"adm-IsPropertyRequired",
					"adm-PropertyConstraints",
					"adm-AllowedMailboxStorageDatabasesGuid",
					"adm-MailboxStorageSelectionType",
					"adm-UsernameDomainSelectionOptions"
				])
				.Build();

			// Loop through the property pattern items
			List<IAdmPropertyPatternItemInfo> result = [];
			foreach (AdmSearchResult searchResult in itemsSearcher)
			{
				// Each result is bound to a full item object, so its properties come from that
				// object's property cache.
				IAdmPropertyPatternItem patternItem = (IAdmPropertyPatternItem)AdmObjectBinder.BindToObject(searchResult);
				IAdmPropertyPatternItemInfo patterItemInfo = CreatePropertyPatternItemInfo(patternItem, objectsInfo);
				// Null means the item's attribute is not allowed for the target type, and the item
				// is omitted.
				if (patterItemInfo != null)
				{
					result.Add(patterItemInfo);
				}
			}

			return result;
		}

		private static IAdmPropertyPatternItemInfo CreatePropertyPatternItemInfo(IAdmPropertyPatternItem item, DirectoryObjectsInfo objectsInfo)
		{
			// Get the property pattern's attribute name
			string propertyName = null;
			// The item is read through its property list so empty attributes can be told apart
			// from values the typed getters would return.
			IADsPropertyList propertyList = (IADsPropertyList)item;
			if (!AdmPropertyList.IsPropertyEmpty(propertyList, "adm-AttributeName"))
			{
				propertyName = item.PropertyName;
			}
			// An item without an attribute name is kept; a named one is dropped when the schema of
			// the target type does not list it. The first such check runs and caches the schema
			// query for the whole selection.
			if (propertyName != null && !objectsInfo.AllowedProperties.Contains(propertyName))
			{
				return null;
			}

			// Get the property pattern's default value
			object defaultValue = null;
			if (!AdmPropertyList.IsPropertyEmpty(propertyList, "adm-PropertyDefaultValue"))
			{
				defaultValue = item.DefaultValue;
			}

			// Defaults when the attributes are empty: generate on creation true, generate on
			// editing false, required false.
			bool generateDefaultValueOnAdd = true;
			if (!AdmPropertyList.IsPropertyEmpty(propertyList, "adm-GenerateDefaultValueDuringCreating"))
			{
				generateDefaultValueOnAdd = item.GenerateDefaultValueDuringCreating;
			}

			bool generateDefaultValueOnEdit = false;
			if (!AdmPropertyList.IsPropertyEmpty(propertyList, "adm-GenerateDefaultValueDuringEditing"))
			{
				generateDefaultValueOnEdit = item.GenerateDefaultValueDuringEditing;
			}

			bool isRequired = false;
			if (!AdmPropertyList.IsPropertyEmpty(propertyList, "adm-IsPropertyRequired"))
			{
				isRequired = item.IsPropertyRequired;
			}

			// Constraints are read only when the entry is already in the property cache; otherwise
			// the item has an empty constraint list.
			IAdmPropertyPatternConstraintInfo[] constraintsInfo = AdmPropertyList.IsEntryInCache(propertyList, "adm-PropertyConstraints")
				? GetPropertyPatternConstraintsInfo(item.GetConstraints())
				: [];

			IAdmPropertyPatternItemInfo result;
			// Username items also carry their domain suffix selection options, which stay null
			// when that attribute is empty.
			if (item is IAdmUsernamePropertyPatternItem) {
				string[] usernameDomainSuffixesSelectionOptions = null;
				if (!AdmPropertyList.IsPropertyEmpty(propertyList, "adm-UsernameDomainSelectionOptions")) {
					usernameDomainSuffixesSelectionOptions = AdsPropertyEntry.ExtractRawValues<string>((IADsPropertyEntry)propertyList.Item("adm-UsernameDomainSelectionOptions"));
				}

				result = new AdmUsernamePropertyPatternItemInfo(
					propertyName, defaultValue, generateDefaultValueOnAdd, generateDefaultValueOnEdit, isRequired, constraintsInfo, item.Hint, item.PropertyInfoMode, item.CustomHelpText, usernameDomainSuffixesSelectionOptions
				);
			} else {
				// Applies only to mailNickname items with a default value; editing always
				// regenerates it, whatever the stored flags say.
				if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "mailNickname") && defaultValue != null) {
					// Special condition for hybrid mailboxes when internal domain is set through default value, but is allowed to be changed when editing
					generateDefaultValueOnAdd = objectsInfo.DirectoryTypes == DirectoryTypes.AzureAD || StringComparer.OrdinalIgnoreCase.Equals("adm-RoomMailbox", objectsInfo.ObjectType) || StringComparer.OrdinalIgnoreCase.Equals("adm-EquipmentMailbox", objectsInfo.ObjectType);
					generateDefaultValueOnEdit = true;
					result = new AdmPropertyPatternItemInfo(
						propertyName, defaultValue, generateDefaultValueOnAdd, generateDefaultValueOnEdit, isRequired, constraintsInfo, item.Hint, item.PropertyInfoMode, item.CustomHelpText
					);
				} else {
					result = new AdmPropertyPatternItemInfo(
						propertyName, defaultValue, generateDefaultValueOnAdd, generateDefaultValueOnEdit, isRequired, constraintsInfo, item.Hint, item.PropertyInfoMode, item.CustomHelpText
					);
				}
			}

			return result;
		}

		/// <summary>
		/// Converts each constraint to the matching info type, copying shared description fields
		/// alongside the type-specific settings.
		/// </summary>
		private static IAdmPropertyPatternConstraintInfo[] GetPropertyPatternConstraintsInfo(IAdmPropertyPatternConstraints constraints)
		{
			List<IAdmPropertyPatternConstraintInfo> result = new(constraints.Count);
			foreach (IAdmPropertyPatternConstraint constraint in constraints)
			{
				ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType = constraint.Type;
				ADM_PROPERTYCONSTRAINTCATEGORY_ENUM constraintCategory = constraint.Category;
				string description = constraint.Description;
				string descriptionXml = constraint.DescriptionXml;

				IAdmPropertyPatternConstraintInfo patternConstraint;
				// Each case casts to the interface for its type; the cast depends on Type matching
				// the object's real constraint class.
				switch (constraint.Type)
				{
					case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP:
						IAdmRegexpConstraint regexConstraint = (IAdmRegexpConstraint)constraint;
						patternConstraint = new AdmRegexpConstraintInfo(regexConstraint.RegularExpression, regexConstraint.CustomErrorMessage, description, descriptionXml, constraintType, constraintCategory);
						break;

					case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH:
						IAdmValueLengthConstraint lengthConstraint = (IAdmValueLengthConstraint)constraint;
						patternConstraint = new AdmValueLengthConstraintInfo(lengthConstraint.MaxLength, lengthConstraint.MinLength, description, descriptionXml, constraintType, constraintCategory);
						break;

					case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE:
						IAdmValueRangeConstraint valueConstraint = (IAdmValueRangeConstraint)constraint;
						patternConstraint = new AdmValueRangeConstraintInfo(valueConstraint.Values, valueConstraint.AreValuesDenied, description, descriptionXml, constraintType, constraintCategory);
						break;

					case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE:
						IAdmStringValueConstraint stringConstraint = (IAdmStringValueConstraint)constraint;
						patternConstraint = new AdmStringValueConstraintInfo(
							stringConstraint.StartWith, stringConstraint.NotStartWith, stringConstraint.EndWith, stringConstraint.NotEndWith, stringConstraint.Contain, stringConstraint.NotContain, description, descriptionXml, constraintType, constraintCategory
						);
						break;

					default:
						// Constraint types with no case here are skipped, so the result can be
						// shorter than constraints.Count.
						continue;
				}

				result.Add(patternConstraint);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Looked up without regard to case, so "adm-linkedmailbox" is normalized as well.
		/// </summary>
		private static readonly HashSet<string> treatAsUserObjectTypes = new(StringComparer.OrdinalIgnoreCase)
		{
			"adm-LinkedMailbox",
			"adm-PublicFolderMailbox",
			"adm-SystemMailbox"
		};

		/// <summary>
		/// Holds the DNs and common type of the target objects and caches the schema attributes and
		/// directory types derived from them on first read.
		/// </summary>
		private class DirectoryObjectsInfo
		{
			private readonly string objectType;
			/// <summary>
			/// Starts with the constructor's DN; GetDirectoryObjectsInfo appends further DNs of the
			/// same type.
			/// </summary>
			private readonly List<string> objectDNs = [];
			private ISet<string> allowedProperties;
			private DirectoryTypes? directoryTypes;

			public DirectoryObjectsInfo(string objectType, string objectDN)
			{
				this.objectType = objectType;
				objectDNs.Add(objectDN);
			}

			public string ObjectType => objectType;

			public List<string> ObjectDNs => objectDNs;

			public ISet<string> AllowedProperties
			{
				get
				{
					// Built once per instance and shared by all patterns and items checked against
					// this selection.
					if (allowedProperties == null)
					{
						IDirectorySchemaQueries schemaQueries;
						if (DirectoryTypes == DirectoryTypes.AzureAD)
						{
							schemaQueries = ServiceDirectorySchemaProvider.Schema.GetQueries("AzureAD");
						}
						else if (DirectoryTypes == DirectoryTypes.OnPremise)
						{
							schemaQueries = ServiceDirectorySchemaProvider.Schema.GetQueries("OnPremiseAD");
						}
						else
						{
							// Used when the DNs come from both directory types or from no managed
							// domain.
							schemaQueries = ((IDirectorySchema)ServiceDirectorySchemaProvider.Schema).GetQueries();
						}

						// The flag is OR-ed with itself, so the value equals GetEverything; the
						// result is the attribute set allowed for objectType.
						allowedProperties = schemaQueries.CollectAttributes(objectType, QueryAttributeOptions.GetEverything | QueryAttributeOptions.GetEverything | QueryAttributeOptions.GetEverything | QueryAttributeOptions.GetEverything);
					}
					return allowedProperties;
				}
			}

			public DirectoryTypes DirectoryTypes
			{
				get
				{
					// Computed on the first read and kept, so it reflects the DNs present at that
					// moment.
					directoryTypes ??= CalculateDirectoryTypes(objectDNs);
					return directoryTypes.Value;
				}
			}

			/// <summary>
			/// Combines the directory types of the managed domains that the DNs belong to, as bit
			/// flags.
			/// </summary>
			private static DirectoryTypes CalculateDirectoryTypes(List<string> objectDNs)
			{
				DirectoryTypes result = DirectoryTypes.None;
				foreach (string objectDn in objectDNs)
				{
					string objectDomain = AdsiHelper.GetObjectDomain(new DN(objectDn));
					// DNs with no domain, or in a domain not found among managed domains, add
					// nothing, so the result can stay None.
					if (!string.IsNullOrEmpty(objectDomain) && ManagedDomainServices.TryGetManagedDomain(objectDomain, out ManagedDomain managedDomain))
					{
						result |= (DirectoryTypes)managedDomain.DirectoryType;
						// Once both flags are set no further DN can change the value, so the loop
						// stops early.
						if (result == (DirectoryTypes.OnPremise | DirectoryTypes.AzureAD))
						{
							break;
						}
					}
				}

				return result;
			}
		}
	}
}
