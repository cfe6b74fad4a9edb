using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Provides methods to manage the directory schema item references and to build a resulting array.
	/// </summary>
	public class DirectorySchemaItemRefsBuilder
	{
		#region ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemRefsBuilder"/> class.
		/// </summary>
		public DirectorySchemaItemRefsBuilder()
		{
			this.refsMap = CreateEmptyMap();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemRefsBuilder"/> class with the specified array of item names.
		/// </summary>
		/// <param name="itemNames">The item names to initialize the builder with.</param>
		public DirectorySchemaItemRefsBuilder(string[] itemNames)
		{
			// A null array yields an empty builder.
			if (itemNames == null)
			{
				refsMap = CreateEmptyMap();
				return;
			}

			refsMap = CreateEmptyMap(itemNames.Length);
			// A null name in the array makes ContainsKey throw ArgumentNullException.
			AddItemsCore(itemNames);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectorySchemaItemRefsBuilder"/> class with the specified list of item references.
		/// </summary>
		/// <param name="itemRefs">The item references to initialize the builder with.</param>
		/// <param name="attributeMapping">The dictionary to map attribute names (keys) to display names (values).</param>
		/// <param name="additionalForestNames">The additional forest names.</param>
		public DirectorySchemaItemRefsBuilder(
			IReadOnlyCollection<DirectorySchemaItemRef> itemRefs,
			IDictionary<string, string> attributeMapping = null,
			string[] additionalForestNames = null)
		{
			ExceptionHelper.ThrowIfNull(itemRefs, "itemRefs");

			this.refsMap = CreateEmptyMap(itemRefs.Count);

			foreach (var itemRef in itemRefs)
			{
				string itemName;

				// A mapping to null drops the item. Unmapped names are kept as they are.
				if (attributeMapping != null && attributeMapping.TryGetValue(itemRef.ItemName, out itemName))
				{
					if (itemName == null) continue;
				}
				else
				{
					itemName = itemRef.ItemName;
				}

				// The first reference with a given name wins. Later ones with the same name, in
				// any case, are ignored along with their forests.
				if (!refsMap.ContainsKey(itemName))
				{
					List<string> forests = null;

					// The list stays null, meaning unrestricted, unless the reference or
					// additionalForestNames bring forests.
					if (itemRef.Forests != null ||
						(additionalForestNames != null && additionalForestNames.Length > 0))
					{
						forests = new List<string>();

						if (itemRef.Forests != null)
						{
							forests.AddRange(itemRef.Forests);
						}

						if (additionalForestNames != null && additionalForestNames.Length > 0)
						{
							DirectorySchemaUtils.AddForestTo(forests, additionalForestNames);
						}
					}

					refsMap.Add(itemName, forests);
				}
			}
		}

		#endregion ctors


		#region Builder methods

		/// <summary>
		/// Adds items to the current item references.
		/// </summary>
		/// <param name="itemNames">The names of items to add.</param>
		/// <param name="forestNames">The applicable forest names.</param>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder AddItems(string[] itemNames, string[] forestNames = null)
		{
			ExceptionHelper.ThrowIfNull(itemNames, "itemNames");

			AddItemsCore(itemNames, forestNames);
			
			return this;
		}

		/// <summary>
		/// Adds the item to the current item references.
		/// </summary>
		/// <param name="itemName">The name of the item to add.</param>
		/// <param name="forestNames">The applicable forest names.</param>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder AddItem(string itemName, string[] forestNames = null)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			AddItemsCore(new[] { itemName }, forestNames);

			return this;
		}

		/// <summary>
		/// Adds the name of the forests to the specified directory schema item.
		/// </summary>
		/// <param name="itemName">The name of the item to add forests to.</param>
		/// <param name="forestsToAdd">The forests to add.</param>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder AddForests(string itemName, params string[] forestsToAdd)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");
			ExceptionHelper.ThrowIfNull(forestsToAdd, "forestsToAdd");

			if (forestsToAdd.Length > 0)
			{
				// An unknown item is ignored rather than added.
				if (!refsMap.ContainsKey(itemName))
				{
					return this;
				}

				List<string> forestsList = refsMap[itemName];

				// Giving forests to an unrestricted item restricts it to just those forests.
				if (forestsList == null)
				{
					forestsList = new List<string>();
					refsMap[itemName] = forestsList;
				}

				DirectorySchemaUtils.AddForestTo(forestsList, forestsToAdd);
			}

			return this;
		}


		/// <summary>
		/// Copies the items from the specified item references builder to the current one.
		/// </summary>
		/// <param name="other">The item references collection to copy from.</param>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder CopyFrom(DirectorySchemaItemRefsBuilder other)
		{
			ExceptionHelper.ThrowIfNull(other, "other");

			foreach (var itemRef in other.refsMap)
			{
				if (!refsMap.ContainsKey(itemRef.Key))
				{
					List<string> forests = null;

					if (itemRef.Value != null)
					{
						// Lists are copied so the two builders never share one. Items already
						// present keep their own forests.
						forests = new List<string>(itemRef.Value);
					}

					refsMap.Add(itemRef.Key, forests);
				}
			}

			return this;
		}

		/// <summary>
		/// Clears this instance making it empty.
		/// </summary>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder Clear()
		{
			refsMap.Clear();

			return this;
		}

		/// <summary>
		/// Gets all the item names that are currently in the references collection.
		/// </summary>
		/// <returns>List of item names.</returns>
		public string[] GetAllItemNames()
		{
			return refsMap.Keys.ToArray();
		}
				
		/// <summary>
		/// Determines whether an item with a specified name is present in the schema.
		/// </summary>
		/// <param name="name">The item name.</param>
		/// <returns><see langword="true"/> if the item is present; otherwise, <see langword="false"/>.</returns>
		public bool HasItem(string name)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			return refsMap.ContainsKey(name);
		}

		/// <summary>
		/// Removes the item from the item references collection.
		/// </summary>
		/// <param name="itemName">The name of item to remove.</param>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder RemoveItem(string itemName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			refsMap.Remove(itemName);

			return this;
		}

		/// <summary>
		/// Resets name of the forests that are applicable to the specified directory schema items.
		/// </summary>
		/// <param name="itemNames">The names of the items to reset forests for.</param>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder ResetForests(params string[] itemNames)
		{
			ExceptionHelper.ThrowIfNull(itemNames, "itemNames");

			foreach (string itemName in itemNames)
			{
				// The indexer adds a missing item, so this also adds it as unrestricted. A null
				// name throws.
				refsMap[itemName] = null;
			}

			return this;
		}


		/// <summary>
		/// Tries to obtain the forests from the item.
		/// </summary>
		/// <param name="itemName">The name of the item to get forests from.</param>
		/// <param name="forests">The item's forests.</param>
		/// <returns><see langword="true"/> if the item exists; otherwise, <see langword="false"/>.</returns>
		public bool TryGetItem(string itemName, out string[] forests)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(itemName, "itemName");

			List<string> forestsList;

			if (!refsMap.TryGetValue(itemName, out forestsList))
			{
				forests = null;
				return false;
			}

			// Returns a copy, so callers cannot change the stored list. Null means unrestricted.
			forests = forestsList?.ToArray();
			return true;
		}


		/// <summary>
		/// Merges the references to the current collection with the references from another collection.
		/// </summary>
		/// <param name="other">The item references to merge with.</param>
		/// <param name="itemNameMappings">Substitutions for the item names (specified as original=subst pairs).
		/// Items for which substituted item names are <see langword="null"/> or empty strings will be not merged.</param>
		/// <param name="additionalForestNames">The additional forest names.</param>
		/// <returns>The current builder instance.</returns>
		public DirectorySchemaItemRefsBuilder MergeWith(
			IReadOnlyList<DirectorySchemaItemRef> other,
			IDictionary<string, string> itemNameMappings = null,
			string[] additionalForestNames = null)
		{
			ExceptionHelper.ThrowIfNull(other, "other");

			foreach (var itemRef in other)
			{
				string itemName;

				// Unmapped names pass through. A mapping to null or empty skips the item.
				if (itemNameMappings == null || !itemNameMappings.TryGetValue(itemRef.ItemName, out itemName))
				{
					itemName = itemRef.ItemName;
				}

				if (string.IsNullOrEmpty(itemName))
				{
					continue;
				}

				bool found = refsMap.TryGetValue(itemName, out var forests);
				bool needToAdd = !found;

				// An incoming empty forest list is treated like null. Without
				// additionalForestNames, a new item is then added as unrestricted and an existing
				// one is left unchanged.
				if ((itemRef.Forests != null && itemRef.Forests.Count > 0) || (additionalForestNames != null && additionalForestNames.Length > 0))
				{
					// Covers both a new item and an existing unrestricted one, and the latter
					// becomes restricted to the merged forests. An existing list is extended in
					// place and needs no reassignment.
					if (forests == null)
					{
						forests = new List<string>();
						needToAdd = true;
					}

					if (itemRef.Forests != null)
					{
						DirectorySchemaUtils.AddForestTo(forests, itemRef.Forests);
					}

					if (additionalForestNames != null)
					{
						DirectorySchemaUtils.AddForestTo(forests, additionalForestNames);
					}
				}

				if (needToAdd)
				{
					refsMap[itemName] = forests;
				}
			}

			return this;
		}

		#endregion Builder methods


		/// <summary>
		/// Builds the resulting array of schema item references using the specified context.
		/// </summary>
		/// <param name="context">The schema build context.</param>
		/// <returns>
		/// The array of schema item references.
		/// The items in the array are sorted by their name using <see langword="ordinal" />, case-insensitive comparison.
		/// </returns>
		public DirectorySchemaItemRef[] Build(BuildSchemaContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");

			var refs = new DirectorySchemaItemRef[refsMap.Count];
			int index = 0;

			foreach (var refEntry in refsMap)
			{
				refs[index] = new DirectorySchemaItemRef(
					refEntry.Key,
					context.ConvertForestsToArray(refEntry.Value));

				index++;
			}

			// Dictionary order is not defined, so the result is sorted by name, and
			// FindReference's binary search depends on this. Keys are unique case-insensitively,
			// so no two entries tie.
			Array.Sort(refs, DirectorySchemaItemRefComparer.NoForests);

			return refs;
		}


		/// <summary>
		/// Only adds new items. An existing item keeps its forests even when forestNames is given.
		/// </summary>
		private void AddItemsCore(System.Collections.ICollection itemsToAdd, string[] forestNames = null)
		{
			foreach (string itemName in itemsToAdd)
			{
				if (!refsMap.ContainsKey(itemName))
				{
					List<string> forests = null;

					if (forestNames != null && forestNames.Length > 0)
					{
						forests = new List<string>(forestNames.Length);
						DirectorySchemaUtils.AddForestTo(forests, forestNames);
					}

					refsMap.Add(itemName, forests);
				}
			}
		}


		private static Dictionary<string, List<string>> CreateEmptyMap(int capacity = 0)
		{
			// Keys compare ordinal case-insensitively, matching the comparer Build sorts with. A
			// null value means the item has no forest restriction.
			return new Dictionary<string, List<string>>(capacity, StringComparer.OrdinalIgnoreCase);
		}

		private readonly Dictionary<string, List<string>> refsMap;
	}
}
