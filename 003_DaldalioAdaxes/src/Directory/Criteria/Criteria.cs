using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Directory.Criteria.PostFilters;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Directory.Criteria
{
	/// <summary>
	///  Manages Criteria Item(s) in relation to Object Type(s).
	///  Use "*" as object type to make none-specific object criteria.
	/// </summary>
	/// <remarks>
	/// Criteria is created for each type of object separately.
	/// So, the same criteria item can be built directly in AddType() method
	/// or using CreateSimple() and CreateCompound() followed by AddType().
	/// </remarks>
	[Serializable]
	[ComVisible(true), Guid("3750338D-670B-4E26-A9C2-03B26650C000")]
	public sealed class Criteria : ICriteriaItemContainer, IAdmCriteria, IAdmConfigObjectJson
	{
		/// <summary>
		/// Stands for "all object types"; it is stored under the empty-string key (see
		/// NormalizeObjectType), so "*" and "" name the same entry.
		/// </summary>
		private const string ALL_TYPES_NAME = "*";

		public Criteria()
		{
		}
		
		/// <summary>
		/// Each entry goes through AddType, so a duplicate key (case-insensitive, or both "*" and
		/// "") throws ArgumentException partway through, leaving the earlier entries added.
		/// </summary>
		public Criteria(Dictionary<string, CompoundCriteriaItem> objectTypes)
		{
			if (objectTypes == null)
			{
				throw new ArgumentNullException("objectTypes");
			}
			
			foreach (KeyValuePair<string, CompoundCriteriaItem> type in objectTypes)
			{
				AddType(type.Key, type.Value);
			}
		}
		
		/// <summary>
		/// Creates criteria with specified criteria item.
		/// </summary>
		public Criteria(CriteriaItem item, string objectType = ALL_TYPES_NAME)
		{
			// A non-compound item is wrapped in a new compound item; a null item yields an empty
			// compound item.
			AddType(objectType, item);
		}
		
		public override Int32 GetHashCode()
		{
			return CriteriaEqualityComparer.Instance.GetHashCode(this);
		}
		
		public override Boolean Equals(Object obj)
		{
			return CriteriaEqualityComparer.Instance.Equals(this, obj as Criteria);
		}

		/// <summary>
		/// Object types, specified criteria relates to.
		/// </summary>
		/// <remarks>
		/// Returned array is a copy of internal collection. So it is safe to change it.
		/// </remarks>
		public string[] ObjectTypes => objectTypes.Keys.ToArray();

		IAdmCompoundCriteriaItem IAdmCriteria.CreateCompound() => CreateCompound();

		IAdmSimpleCriteriaItem IAdmCriteria.CreateSimple() => CreateSimple();

		IAdmAdvancedCriteriaItem IAdmCriteria.CreateAdvanced() => CreateAdvanced();

		/// <summary>
		/// Returns a Criteria for an empty JSON object or one with an "ObjectTypes" property.
		/// Returns a single criteria item when a numeric "Type" property matches a defined
		/// CriteriaItemType. Returns null for anything else.
		/// </summary>
		object IAdmCriteria.CreateFromJson(string jsonArg)
		{
			using (JsonDocument json = JsonDocument.Parse(jsonArg))
			{
				JsonElement root = json.RootElement;
				// Stays true only if the object has no properties at all. Any property clears it,
				// so "{}" is read as an empty Criteria.
				bool hasProperties = true;
				bool hasTypeProperty = false;
				JsonProperty? typeProperty = null;
				foreach (JsonProperty property in root.EnumerateObject())
				{
					hasProperties = false;
					if (StringComparer.OrdinalIgnoreCase.Equals(property.Name, "ObjectTypes"))
					{
						hasTypeProperty = true;
						// Stop at "ObjectTypes": that decides the shape, whatever "Type" holds.
						break;
					}
					
					if (StringComparer.OrdinalIgnoreCase.Equals(property.Name, "Type"))
					{
						typeProperty = property;
					}
				}

				if (hasProperties
				    || hasTypeProperty)
				{
					Criteria item = new Criteria();
					item.FromDto(JsonSerializationHelper.Deserialize<CriteriaDto>(jsonArg));
					return item;
				}

				// A "Type" given as a string or other non-number does not count, and the result is
				// null.
				if (typeProperty.HasValue
				    && typeProperty.Value.Value.ValueKind == JsonValueKind.Number)
				{
					int type = typeProperty.Value.Value.GetInt32();
					if (Enum.IsDefined(typeof(CriteriaItemType), type))
					{
						return CriteriaItem.CreateFromDto(JsonSerializationHelper.Deserialize<CriteriaItemDtoBase>(jsonArg));
					}
				}

				return null;
			}
		}

		IAdmCriteria IAdmCriteria.Clone()
		{
			return Clone();
		}

		bool IAdmCriteria.Equals(IAdmCriteria criteriaArg)
		{
			return CriteriaEqualityComparer.Instance.Equals(this, criteriaArg as Criteria);
		}

		IAdmCompoundCriteriaItem IAdmCriteria.GetCriteriaFor(string objectTypeArg)
		{
			return this[objectTypeArg];
		}

		void IAdmCriteria.AddType(string objectTypeArg, IAdmCompoundCriteriaItem criteriaItemArg)
		{
			if (objectTypeArg == null)
			{
				throw new ArgumentNullException("objectTypeArg");
			}

			// A null argument becomes an empty compound item. Any other implementation of the
			// interface fails the cast with InvalidCastException.
			AddType(objectTypeArg, (CompoundCriteriaItem)criteriaItemArg ?? new CompoundCriteriaItem());
		}

		void IAdmCriteria.AddType(string objectTypeArg, string criteriaItemArg)
		{
			if (objectTypeArg == null)
			{
				throw new ArgumentNullException("objectTypeArg");
			}
			
			AddType(objectTypeArg, criteriaItemArg);
		}

		/// <summary>
		/// Removes criteria for given objectType. Throw ArgumentNullException if objectType is null.
		/// </summary>
		/// <remarks> Items removal event is fired too.</remarks>
		public void RemoveType(string objectTypeArg)
		{
			if (objectTypeArg == null)
			{
				throw new ArgumentNullException("objectTypeArg");
			}
			
			// "*" must be mapped to the stored empty key, or it would miss the all-types entry.
			string objectType = NormalizeObjectType(objectTypeArg);
			if (objectTypes.TryGetValue(objectType, out CompoundCriteriaItem oldItem))
			{
				// The entry is removed before OnItemRemoved runs, so the handler sees the item
				// already detached.
				objectTypes.Remove(objectType);
				oldItem.OnItemRemoved();
			}
		}

		/// <summary>
		/// Removes all criterion in the Criteria.
		/// </summary>
		/// <remarks> Items removal event is fired too.</remarks>
		public void RemoveAllTypes()
		{
			// Snapshot the values first, because the dictionary is cleared before any
			// OnItemRemoved handler runs.
			CompoundCriteriaItem[] criterion = objectTypes.Values.ToArray();
			objectTypes.Clear();
			
			foreach (CompoundCriteriaItem cr in criterion)
			{
				cr.OnItemRemoved();
			}
		}

		IAdmCriteria IAdmCriteria.MergeWith(IAdmCriteria other, LogicalOperator mergeOperator)
		{ 
			// Throws InvalidCastException if other is not a Criteria; a null other passes the cast
			// unchanged.
			return MergeWith((Criteria)other, mergeOperator);
		}

		#region ICriteriaItemContainer Members

		ICriteriaItemParser ICriteriaItemContainer.Parser => Parser;

		#endregion

		/// <summary>
		/// Converts the Criteria to a JSON string.
		/// </summary>
		/// <returns>A string containing the JSON representation.</returns>
		public string ToJson(string paramsJsonArg)
		{
			// paramsJsonArg is not used; the output depends only on the current state.
			return JsonSerializationHelper.Serialize(ToDto());
		}

		/// <summary>
		/// Updates the Criteria from the given JSON string.
		/// </summary>
		/// <param name="dataJsonArg">JSON string</param>
		public void FromJson(string paramsJsonArg, string dataJsonArg)
		{
			// This replaces the whole state: existing types are removed (with their events) and
			// the post filter is overwritten, set to null if absent.
			FromDto(JsonSerializationHelper.Deserialize<CriteriaDto>(dataJsonArg));
		}

		/// <summary>
		/// Gets the CriteriaItem (for a specified objectType) of this collection.
		/// </summary>
		/// <returns>null when criteria for specified object type is not set.</returns>
		public CompoundCriteriaItem this [string objectType]
		{
			get
			{
				if (objectType == null)
				{
					throw new ArgumentNullException("objectType");
				}
				
				// Lookup is case-insensitive, and "*" finds the all-types entry. A missing type
				// returns null, not an empty item.
				string normalizedType = NormalizeObjectType(objectType);
				objectTypes.TryGetValue(normalizedType, out var result);
				return result;
			}
		}
		
		[CLSCompliant(false)]
		public CriteriaPostFilter PostFilter
		{
			get => postFilter;
			set => postFilter = value;
		}

		private CriteriaPostFilter postFilter;

		[NonSerialized]
		private ICriteriaItemParser parser;

		/// <summary>
		/// Keys compare case-insensitively, so "User" and "user" are one type and adding both
		/// throws.
		/// </summary>
		private Dictionary<string, CompoundCriteriaItem> objectTypes = new Dictionary<string, CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Falls back to the shared default parser when none was set; the field itself may stay
		/// null.
		/// </summary>
		internal ICriteriaItemParser Parser => parser ?? CriteriaItemParser.DefaultParser;

		/// <summary>
		/// Adds CriteriaItem to the specified type.
		/// </summary>
		/// <returns>current criteria for further changes</returns>
		/// <remarks> Items added event is fired too.</remarks>
		public Criteria AddType(string objectType, CriteriaItem criteriaItem = null)
		{
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}
			
			if (criteriaItem == null)
			{
				// A null item still registers the type, with an empty compound item meaning no
				// conditions for it.
				return AddType(objectType, new CompoundCriteriaItem());
			}
			
			if (criteriaItem is CompoundCriteriaItem compoundItem)
			{
				return AddType(objectType, compoundItem);
			}
			
			// The wrapper comes from CreateCompound so it carries this instance's parser.
			return AddType(objectType, CreateCompound().Add(criteriaItem));
		}
		
		/// <summary>
		/// Parses the specified criteria item string and adds it to the specified type.
		/// An empty string adds an empty compound criteria item.
		/// </summary>
		public Criteria AddType(string objectType, string criteriaItem)
		{
			CriteriaItem item = null;
			// Null and "" both skip parsing and add an empty compound item. Parse errors propagate
			// before anything is added.
			if (!string.IsNullOrEmpty(criteriaItem))
			{
				item = Parser.Parse(criteriaItem);
			}

			return AddType(objectType, item);
		}

		/// <summary>
		/// Adds empty compound criteria item for each specified type name.
		/// </summary>
		public Criteria AddTypes(IEnumerable typeNames)
		{
			if (typeNames == null)
			{
				throw new ArgumentNullException("typeNames");
			}
			
			foreach (string typeName in typeNames)
			{
				// Null entries are skipped. Any non-string element throws InvalidCastException
				// from the foreach cast.
				if (typeName != null)
				{
					AddType(typeName);
				}
			}
			
			return this;
		}

		private Criteria AddType(string objectType, CompoundCriteriaItem criteriaItem)
		{
			string normalizedType = NormalizeObjectType(objectType);
			// Dictionary.Add throws on a duplicate type, before OnItemAdded runs, so nothing
			// changes on failure.
			objectTypes.Add(normalizedType, criteriaItem);
			criteriaItem.OnItemAdded(this);
			return this;
		}
		
		/// <remarks>
		/// CreateCompound() method is recommended to use,
		/// so new CriteriaItem receives parser from an existing one.
		/// </remarks>
		public CompoundCriteriaItem CreateCompound()
		{
			CompoundCriteriaItem item = new CompoundCriteriaItem();
			// parser may be null here; the item then gets no parser of its own.
			item.SetParser(parser);
			return item;
		}
		
		public SimpleCriteriaItem CreateSimple()
		{
			return new SimpleCriteriaItem();
		}
		
		public AdvancedCriteriaItem CreateAdvanced()
		{
			return new AdvancedCriteriaItem();
		}

		/// <summary>
		/// Makes a deep copy of the Criteria.
		/// </summary>
		public Criteria Clone()
		{
			Criteria criteria = new Criteria();
			if (parser != null)
			{
				// The parser is copied only when one was set explicitly, so the clone also falls
				// back to the default otherwise.
				criteria.SetParser(parser);
			}
			
			foreach (KeyValuePair<string, CompoundCriteriaItem> type in objectTypes)
			{
				// Keys are already normalized; "" passes through NormalizeObjectType unchanged, so
				// the all-types entry is kept.
				criteria.AddType(type.Key, (CompoundCriteriaItem)type.Value.Clone());
			}
			
			// The post filter reference is shared with the clone, not copied.
			criteria.postFilter = postFilter;
			return criteria;
		}

		/// <summary>
		/// Merges 2 criteria with one of logical operators.
		/// </summary>
		public Criteria MergeWith(Criteria other, LogicalOperator mergeOperator)
		{
			Criteria result;
			switch (mergeOperator)
			{
				case LogicalOperator.Or:
					// Or/And may return null; an empty Criteria takes its place so callers always
					// get an instance.
					result = this.Or(other) ?? new Criteria();
					break;
				case LogicalOperator.And:
					result = this.And(other, true) ?? new Criteria();
					break;
				default:
					throw new ArgumentOutOfRangeException("mergeOperator", mergeOperator, null);
			}

			// Parser resolves to the default when none was set, so the result always has a parser
			// set explicitly.
			result.SetParser(Parser);
			return result;
		}

		public CriteriaDto ToDto()
		{
			return new CriteriaDto
			{
				ObjectTypes = objectTypes.Count == 0 ? null : objectTypes
					.Select(type => new ObjectTypeCriteriaDto
					{
						Type = type.Key,
						Items = (CompoundCriteriaItemDto)type.Value.ToDto()
					})
					.ToArray(),
				PostFilter = PostFilter?.ToDto()
			};
		}

		public void FromDto(CriteriaDto dto)
		{
			if (dto == null)
			{
				throw new ArgumentNullException("dto");
			}
			
			RemoveAllTypes();
			
			if (dto.ObjectTypes != null)
			{
				foreach (ObjectTypeCriteriaDto type in dto.ObjectTypes)
				{
					CompoundCriteriaItem item = new CompoundCriteriaItem();
					if (type.Items != null)
					{
						item.FromDto(type.Items);
					}
					// Duplicate types in the DTO throw partway through, after RemoveAllTypes has
					// already emptied this instance.
					AddType(type.Type, item);
				}
			}
			
			PostFilter = dto.PostFilter == null ? null : CriteriaPostFilter.FromDto(dto.PostFilter);
		}

		/// <summary>
		/// Gets an IEnumerable object containing all types in this instance.
		/// </summary>
		public IEnumerable<KeyValuePair<string, CompoundCriteriaItem>> AsEnumerable()
		{
			// This enumerates the live dictionary, so changing types while iterating throws
			// InvalidOperationException.
			return new CriteriaEnumerable(this);
		}

		/// <summary>
		/// Changes post filter for the Criteria
		/// </summary>
		/// <returns>The same criteria - allows chaining of the Set methods</returns>
		[CLSCompliant(false)]
		public Criteria SetPostFilter(CriteriaPostFilter value)
		{
			postFilter = value;
			return this;
		}

		/// <summary>
		/// Creates Criteria which does not match anything.
		/// </summary>
		public static Criteria CreateVoid()
		{
			Criteria criteria = new Criteria();
			// The all-types entry tests that adm-SearchAttrObjectType is empty, which is how this
			// criteria is meant to match nothing.
			criteria.AddType(ALL_TYPES_NAME, new CompoundCriteriaItem()
				.Add(new SimpleCriteriaItem
				{
					Property = "adm-SearchAttrObjectType",
					Operator = "empty",
					Values = {true}
				}));

			return criteria;
		}

		/// <summary>
		/// Creates criteria with the specified objectGUID(s).
		/// </summary>
		public static Criteria Create(IEnumerable<Guid> objectGuids, string objectType = "*")
		{
			if (objectGuids == null)
			{
				throw new ArgumentNullException("objectGuids");
			}
			
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}
			
			// Adds the GUIDs through the compound item's own Add overload, not through the
			// byte-array path of Create(property, IEnumerable<Guid>).
			return new Criteria().AddType(objectType, new CompoundCriteriaItem().Add("objectGuid", objectGuids));
		}
		
		/// <summary>
		/// Creates criteria with a specified objectGUID.
		/// </summary>
		public static Criteria Create(Guid objectGuid)
		{
			return Create(new[] {objectGuid});
		}
		
		/// <summary>
		/// Creates criteria with the specified objectSid(s)
		/// </summary>
		public static Criteria Create(IEnumerable<Sid> objectSids, string objectType = "*")
		{
			if (objectSids == null)
			{
				throw new ArgumentNullException("objectSids");
			}
			
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}
			
			return new Criteria().AddType(objectType, new CompoundCriteriaItem().Add("objectSid", objectSids));
		}
		/// <summary>
		/// Creates criteria with a specified objectSid.
		/// </summary>
		public static Criteria Create(Sid objectSid, string objectType = "*")
		{
			if (objectSid == null)
			{
				throw new ArgumentNullException("objectSid");
			}
			
			if (objectType == null)
			{
				throw new ArgumentNullException("objectType");
			}
			
			return Create(new[] {objectSid}, objectType);
		}
		
		/// <summary>
		/// Creates criteria with a single value
		/// </summary>
		public static Criteria Create(string property, string value, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(value, "value");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			// A single value goes through the generic overload as a one-element equality (eq)
			// test.
			return Create(property, new[] {value}, objectType);
		}

		public static Criteria Create(string property, bool value, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			return Create(property, new[] {value}, objectType);
		}

		/// <summary>
		/// Creates criteria with multiple values
		/// </summary>
		public static Criteria Create<T>(string property, IEnumerable<T> values, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(values, "values");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			// One eq item whose values are ORed: the object matches if the property equals any
			// value. No values gives an item with an empty value list.
			SimpleCriteriaItem item = new SimpleCriteriaItem
			{
				Property = property,
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or
			};

			foreach (T value in values)
			{
				item.AddValue(value);
			}

			return new Criteria().AddType(objectType, item);
		}

		/// <summary>
		/// Overload resolution picks this over the generic version for IEnumerable&lt;Guid&gt;, so
		/// GUIDs are stored as 16-byte arrays from Guid.ToByteArray.
		/// </summary>
		public static Criteria Create(string property, IEnumerable<Guid> values, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(values, "values");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			SimpleCriteriaItem item = new SimpleCriteriaItem
			{
				Property = property,
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or
			};

			foreach (Guid value in values)
			{
				item.AddValue(value.ToByteArray());
			}

			return new Criteria().AddType(objectType, item);
		}
		
		/// <summary>
		/// Creates criteria to check objects distinguishedName
		/// </summary>
		public static Criteria CreateForDNs(IEnumerable<string> objectDNs, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNull(objectDNs, "objectDNs");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			return Create("distinguishedName", objectDNs, objectType);
		}

		/// <summary>
		/// Creates criteria that excludes multiple values
		/// </summary>
		public static Criteria CreateNot<T>(string property, IEnumerable<T> values, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(values, "values");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			// The mirror of Create<T>: ne with values ANDed, so a match must differ from every
			// value.
			SimpleCriteriaItem item = new SimpleCriteriaItem
			{
				Property = property,
				Operator = "ne",
				ValueLogicalOperator = LogicalOperator.And
			};

			foreach (T value in values)
			{
				item.AddValue(value);
			}

			return new Criteria().AddType(objectType, item);
		}

		public static Criteria CreateNotEmptyValue(string property, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			SimpleCriteriaItem item = new SimpleCriteriaItem
									  {
										  Property = property,
										  Operator = "empty",
										  Values = {false}
									  };

			return new Criteria().AddType(objectType, item);
		}

		public static Criteria CreateEmptyValue(string property, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			SimpleCriteriaItem item = new SimpleCriteriaItem
			{
				Property = property,
				Operator = "empty",
				Values = {true}
			};

			return new Criteria().AddType(objectType, item);
		}

		public static Criteria CreateAdvanced(string filter, string objectType = "*")
		{
			ExceptionHelper.ThrowIfNullOrEmpty(filter, "filter");
			ExceptionHelper.ThrowIfNull(objectType, "objectType");

			return new Criteria().AddType(objectType, new AdvancedCriteriaItem { LdapFilter = filter });
		}

		public static bool IsAllTypesName(string str)
		{
			// Unlike NormalizeObjectType, this treats null and "" as all types too, and compares
			// "*" case-insensitively.
			return String.IsNullOrEmpty(str) || StringComparer.OrdinalIgnoreCase.Equals(str, ALL_TYPES_NAME);
		}

		public bool HasNoRestriction()
		{
			// Any post filter counts as a restriction, even when there are no conditions.
			if (postFilter != null)
			{
				return false;
			}
			if (objectTypes.Count == 0)
			{
				return true;
			}
			// A lone all-types entry with no items still restricts nothing; any typed entry, even
			// an empty one, does.
			if (objectTypes.Count == 1 && objectTypes.TryGetValue(String.Empty, out CompoundCriteriaItem items) && items.Items.Count == 0)
			{
				return true;
			}
			return false;
		}

		internal void SetParser(ICriteriaItemParser value)
		{
			parser = value;
		}

		private static string NormalizeObjectType(string objectType)
		{
			// Only the exact string "*" is mapped; other keys are kept as given.
			return StringComparer.Ordinal.Equals(ALL_TYPES_NAME, objectType) ? String.Empty : objectType;
		}

		private class CriteriaEnumerable : IEnumerable<KeyValuePair<string, CompoundCriteriaItem>>
		{
			private readonly Criteria parent;

			public CriteriaEnumerable(Criteria parent)
			{
				this.parent = parent;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public IEnumerator<KeyValuePair<string, CompoundCriteriaItem>> GetEnumerator()
			{
				return parent.objectTypes.GetEnumerator();
			}
		}
	}
}
