/*
 * Answers questions about object classes and attributes on top of an IDirectorySchema, optionally
 * scoped to one forest. Every public query resolves names through the schema and passes classes,
 * references and content rules through IsApplicable, which accepts everything when the forest name
 * is null or empty. Superior chains are walked recursively with a visited set, so shared or cyclic
 * ancestry is expanded once. Attribute queries are driven by QueryAttributeOptions bit flags that
 * combine class lists, content rules, superiors and auxiliary classes before an optional
 * type-based filter. DirectorySchemaUtils adds helpers for forest-name lists kept in
 * case-insensitive sorted order.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	/// <summary>
	/// Holds no mutable state: the schema and forest name are fixed at construction, so one
	/// instance serves repeated queries for the same forest.
	/// </summary>
	public class DirectorySchemaQueries : IDirectorySchemaQueries
	{
		public DirectorySchemaQueries(IDirectorySchema schema, string forestName)
		{
			if (schema == null)
			{
				throw new ArgumentNullException(nameof(schema));
			}
			this.schema = schema;
			// A null or empty forest name switches off all forest filtering; see IsApplicable.
			this.forestName = forestName;
		}

		public ISet<string> CollectSuperiors(string objectClassName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));
			// Only superiors are added, transitively, never the class itself; the case-insensitive
			// set collapses names that differ only in case.
			var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			var objectClass = schema.GetObjectClass(objectClassName);
			AddSuperiors(objectClass, result);
			return result;
		}

		/// <summary>
		/// Reads only the class's own possible-inferiors list, not lists inherited from superiors;
		/// a non-applicable class yields an empty array, and a null predicate keeps every
		/// applicable child.
		/// </summary>
		public ObjectClass[] CollectPossiblePossibleInferiors(string objectClassName, Func<ObjectClass, bool> predicate)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));

			var objectClass = schema.GetObjectClass(objectClassName);
			if (!IsApplicable(objectClass))
			{
				return Array.Empty<ObjectClass>();
			}

			var list = new List<ObjectClass>(objectClass.PossibleInferiors.Count);

			// Process objectClass's possible inferior items.
			foreach (var item in objectClass.PossibleInferiors)
			{
				if (IsApplicable(item))
				{
					var childObjectClass = schema.GetObjectClass(item.ItemName);
					if (predicate == null || predicate(childObjectClass))
					{
						list.Add(childObjectClass);
					}
				}
			}
			return list.ToArray();
		}

		public ISet<string> CollectAttributes(string objectClassName, QueryAttributeOptions options)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));
			return CollectAttributes(new[] { objectClassName }, options);
		}

		/// <summary>
		/// Builds the set in stages: resolve the classes, pick the main structural class,
		/// optionally add its auxiliary classes and content-rule attributes, optionally widen to
		/// all superiors, gather required and optional attributes, adjust the RDN attribute, then
		/// filter by attribute type. With neither GetRequiredAttributes nor GetOptionalAttributes
		/// set, every stage adds nothing, so the result is empty.
		/// </summary>
		public ISet<string> CollectAttributes(string[] objectClassNames, QueryAttributeOptions options)
		{
			if (objectClassNames == null)
			{
				throw new ArgumentNullException(nameof(objectClassNames));
			}

			var classes = new List<ObjectClass>(FindAllObjectClasses(objectClassNames));
			var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			ObjectClass main;
			try
			{
				// Not finding a main structural class is not fatal here: auxiliary classes, the
				// content rule and the RDN adjustment are then skipped, but the plain class
				// attributes are still gathered.
				main = DetermineMainObjectClass(classes);
			}
			catch (DirectorySchemaItemNotFoundException)
			{
				// If we cannot determine main object class, ignore it.
				main = null;
			}

			if ((options & QueryAttributeOptions.RespectContentRule) != 0)
			{
				ContentRule contentRule = null;

				// Processing content rule associated with the main object class.
				if (main != null)
				{
					// If main objectClass defines additional (auxiliary) object classes,
					// query them as well.
					foreach (var item in main.AuxiliaryClasses)
					{
						if (IsApplicable(item))
						{
							// Auxiliary classes join the same list so the superior expansion and
							// attribute loop below cover them too; this happens only when content
							// rules are respected.
							classes.Add(schema.GetObjectClass(item.ItemName));
						}
					}

					// The rule is looked up by the main class name and may be absent.
					contentRule = schema.TryGetContentRule(main.Name);
				}

				if (contentRule != null && IsApplicable(contentRule))
				{
					if ((options & QueryAttributeOptions.GetRequiredAttributes) != 0)
					{
						foreach (var item in contentRule.RequiredAttributes)
						{
							if (IsApplicable(item))
							{
								result.Add(item.ItemName);
							}
						}
					}

					if ((options & QueryAttributeOptions.GetOptionalAttributes) != 0)
					{
						foreach (var item in contentRule.OptionalAttributes)
						{
							if (IsApplicable(item))
							{
								result.Add(item.ItemName);
							}
						}
					}
				}
			}

			// Process superiors, if specified.
			if ((options & QueryAttributeOptions.IncludeSuperiors) != 0)
			{
				// Collect all the classes and their superiors into a set.
				var classNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				// Only applicable classes and their superiors survive this rebuild; without
				// IncludeSuperiors the original list, including classes that do not apply to the
				// forest, is queried as it stands.
				foreach (var item in classes)
				{
					if (IsApplicable(item))
					{
						classNames.Add(item.Name);
						AddSuperiors(item, classNames);
					}
				}
				// Rebuilding from the name set deduplicates, so a class named twice or reached
				// through several paths is processed once.
				classes.Clear();
				classes.AddRange(FindAllObjectClasses(classNames));
			}

			// Lets query all object classes.
			foreach (var item in classes)
			{
				if ((options & QueryAttributeOptions.GetRequiredAttributes) != 0)
				{
					foreach (var item2 in item.RequiredAttributes)
					{
						if (IsApplicable(item2))
						{
							result.Add(item2.ItemName);
						}
					}
				}

				if ((options & QueryAttributeOptions.GetOptionalAttributes) != 0)
				{
					foreach (var item2 in item.OptionalAttributes)
					{
						if (IsApplicable(item2))
						{
							result.Add(item2.ItemName);
						}
					}
				}
			}

			// if option is set and main object class is determined - correct RDN attribute.
			if ((options & QueryAttributeOptions.TreatRdnAsRequired) != 0 &&
				main != null)
			{
				// Acts only when exactly one Get flag is set: with optional only, the RDN
				// attribute is removed so it is not reported as optional; with required only, it
				// is added as required. With both flags the set is left unchanged.
				if ((options & QueryAttributeOptions.GetOptionalAttributes) == 0 ||
					(options & QueryAttributeOptions.GetRequiredAttributes) == 0)
				{
					if ((options & QueryAttributeOptions.GetOptionalAttributes) != 0)
					{
						// remove optional attribute
						result.Remove(main.RdnAttribute.ItemName);
					}
					else
					{
						if ((options & QueryAttributeOptions.GetRequiredAttributes) != 0)
						{
							// add required attribute
							result.Add(main.RdnAttribute.ItemName);
						}
					}
				}
			}

			// If only 'default UI attribute' mode is specified, exclude all non-UI attributes.
			if ((options & QueryAttributeOptions.IncludeOnlyDefaultUIAttributes) != 0 ||
				(options & QueryAttributeOptions.DoNotIncludeAdaxesAttributes) != 0)
			{
				// Removals are collected first because a HashSet cannot be modified while it is
				// being enumerated.
				var removeList = new List<string>();
				foreach (var item in result)
				{
					var type = schema.TryGetAttributeType(item);
					// An attribute with no known type is dropped whenever either filter flag is
					// set, not only the UI flag.
					if (type == null)
					{
						// XDS ignores attributes which it cannot find in attribute types.
						removeList.Add(item);
					}
					else if ((options & QueryAttributeOptions.IncludeOnlyDefaultUIAttributes) != 0 &&
						type.ShowInAdvancedViewOnly)
					{
						removeList.Add(item);
					}
					else if ((options & QueryAttributeOptions.DoNotIncludeAdaxesAttributes) != 0 &&
						type.Oid.StartsWith("1.3.6.1.4.1.15741.2", StringComparison.OrdinalIgnoreCase))
					{
						// This exclusion matches on the attribute type's OID prefix, compared
						// case-insensitively.
						removeList.Add(item);
					}
				}
				foreach (var item in removeList)
				{
					result.Remove(item);
				}
			}

			return result;
		}

		/// <summary>
		/// Decides membership without building the full set, checking in order the filter flags,
		/// the class's own lists, the RDN rule, the content rule, then superiors and auxiliary
		/// classes, and returning at the first decisive step. Unknown or non-applicable class or
		/// attribute names give false instead of throwing.
		/// </summary>
		public bool IsInAttributes(string objectClassName, string attributeName, QueryAttributeOptions options)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, nameof(objectClassName));
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, nameof(attributeName));

			var objectClass = schema.TryGetObjectClass(objectClassName);
			if (objectClass == null || !IsApplicable(objectClass))
			{
				return false;
			}

			var attrType = schema.TryGetAttributeType(attributeName);
			if (attrType == null || !IsApplicable(attrType))
			{
				return false;
			}

			if ((options & QueryAttributeOptions.IncludeOnlyDefaultUIAttributes) != 0 &&
				attrType.ShowInAdvancedViewOnly)
			{
				return false;
			}

			if ((options & QueryAttributeOptions.DoNotIncludeAdaxesAttributes) != 0 &&
				attrType.IsAdaxesAttribute())
			{
				return false;
			}

			// Lookup for the attribute name into class attributes list.
			if (IsInAttributes(objectClass, attributeName, options))
			{
				return true;
			}

			// If attribute name match RDN - check RDN options and exit, if attribute name will
			// match, otherwise just lookup for subsequent search.
			if (attributeName.Equals(objectClass.RdnAttribute.ItemName, StringComparison.OrdinalIgnoreCase))
			{
				// Once the name is the class's RDN attribute, the answer is settled here and
				// neither content rule nor superiors are consulted. Example: TreatRdnAsRequired
				// with only GetOptionalAttributes returns false for the RDN.
				if ((options & QueryAttributeOptions.TreatRdnAsRequired) != 0)
				{
					return (options & QueryAttributeOptions.GetRequiredAttributes) != 0;
				}
				else
				{
					return (options & QueryAttributeOptions.GetOptionalAttributes) != 0;
				}
			}

			if ((options & QueryAttributeOptions.RespectContentRule) != 0)
			{
				// The rule is looked up by the given class name itself, not by a main class as in
				// CollectAttributes.
				var contentRule = schema.TryGetContentRule(objectClassName);
				if (contentRule != null)
				{
					if (IsApplicable(contentRule) && IsInAttributes(contentRule, attributeName, options))
					{
						return true;
					}
				}
			}

			// Lookup for subsequent search.
			if ((options & QueryAttributeOptions.IncludeSuperiors) != 0)
			{
				// Auxiliary classes and their superiors are searched only under IncludeSuperiors,
				// and only their own attribute lists are checked, not their content rules.
				var subsequentNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				AddSuperiors(objectClass, subsequentNames);
				foreach (var item in objectClass.AuxiliaryClasses)
				{
					if (IsApplicable(item))
					{
						var aux = schema.GetObjectClass(item.ItemName);
						if (IsApplicable(aux))
						{
							subsequentNames.Add(aux.Name);
							AddSuperiors(aux, subsequentNames);
						}
					}
				}

				foreach (var item in subsequentNames)
				{
					var cl = schema.GetObjectClass(item);
					if (IsInAttributes(cl, attributeName, options))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Throws DirectorySchemaItemNotFoundException when no applicable structural class
		/// qualifies; CollectAttributes catches that case, this method does not.
		/// </summary>
		public ObjectClass GetMainObjectClass(string[] objectClassNames)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassNames, nameof(objectClassNames));
			var objectClasses = FindAllObjectClasses(objectClassNames);
			return DetermineMainObjectClass(objectClasses);
		}

		/// <summary>
		/// Works in three passes: find classes that list the attribute directly or through their
		/// content rule, short-circuit when top is among them, otherwise add every class whose
		/// superior or auxiliary chain reaches a class already found.
		/// </summary>
		public IReadOnlyList<ObjectClass> CollectObjectClassesWithAttribute(string attributeName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(attributeName, nameof(attributeName));

			var attributeType = schema.TryGetAttributeType(attributeName);

			if (attributeType == null || !IsApplicable(attributeType))
			{
				return Array.Empty<ObjectClass>();
			}

			var classesWithAttribute = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var item in schema.ObjectClasses)
			{
				if (IsApplicable(item))
				{
					// Check if the attribute is in the object's own attributes lists.
					if (item.IsInAttributes(attributeName, AttributeRelationTypes.All, forestName))
					{
						classesWithAttribute.Add(item.Name);
					}
					else
					{
						// Check if the attribute is within this class's associated content rule.
						var contentRule = schema.TryGetContentRule(item.Name);
						if (contentRule != null && IsApplicable(contentRule))
						{
							if (contentRule.IsInAttributes(attributeName, AttributeRelationTypes.All, forestName))
							{
								classesWithAttribute.Add(item.Name);
							}
						}
					}
				}
			}

			if (classesWithAttribute.Count == 0)
			{
				return Array.Empty<ObjectClass>();
			}

			// If the attribute is found in the top class then all classes contain the attribute.
			if (classesWithAttribute.Contains("top"))
			{
				// Without a forest the schema's own list is returned as is; with one, the same
				// list is filtered by applicability.
				if (string.IsNullOrEmpty(forestName))
				{
					return schema.ObjectClasses;
				}

				// Otherwise, some schema items might be defined only for the specified forest.
				// Try to filter them out.
				var filtered = new List<ObjectClass>(schema.ObjectClasses.Count);
				foreach (var item in schema.ObjectClasses)
				{
					if (IsApplicable(item))
					{
						filtered.Add(item);
					}
				}
				return filtered;
			}

			// The built-in attributes are allowed for all classes that are
			// subclasses for those, which have these attributes. As hierarchy
			// of object classes is determined from their superiors, we need
			// some magic here.
			foreach (var item in schema.ObjectClasses)
			{
				// The set grows during this loop, but the recursive check walks the whole superior
				// and auxiliary chain, so a descendant is found whatever order the schema lists
				// classes in.
				if (!classesWithAttribute.Contains(item.Name) &&
					IsApplicable(item) &&
					IsAnySuperiorOrAuxiliaryInSet(item, classesWithAttribute))
				{
					classesWithAttribute.Add(item.Name);
				}
			}

			// Order follows the set's enumeration, not schema order.
			return FindAllObjectClasses(classesWithAttribute);
		}


		#region Private methods.

		/// <summary>
		/// Depth-first search over superiors and auxiliary classes. The processed set is shared by
		/// every branch of one top-level call, so each class is expanded at most once and a revisit
		/// returns false; that class has already been, or is being, explored by an earlier branch.
		/// </summary>
		private bool IsAnySuperiorOrAuxiliaryInSet(ObjectClass objectClass, ISet<string> set, ISet<string> processed = null)
		{
			if (processed is null)
			{
				processed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			}

			if (!processed.Add(objectClass.Name))
			{
				return false; // Avoid infinite recursion.
			}

			foreach (var item in objectClass.Superiors)
			{
				if (IsApplicable(item))
				{
					if (set.Contains(item.ItemName))
					{
						return true;
					}
					var superior = schema.GetObjectClass(item.ItemName);
					if (IsAnySuperiorOrAuxiliaryInSet(superior, set, processed))
					{
						return true;
					}
				}
			}

			foreach (var item in objectClass.AuxiliaryClasses)
			{
				if (IsApplicable(item))
				{
					if (set.Contains(item.ItemName))
					{
						return true;
					}
					var aux = schema.GetObjectClass(item.ItemName);
					if (IsAnySuperiorOrAuxiliaryInSet(aux, set, processed))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A name already in the container is neither re-added nor expanded, which ends cycles; a
		/// superior missing from the schema is still added by name, but its own superiors are not
		/// followed.
		/// </summary>
		private void AddSuperiors(ObjectClass objectClass, HashSet<string> container)
		{
			if (!IsApplicable(objectClass))
			{
				return;
			}

			foreach (var item in objectClass.Superiors)
			{
				if (!container.Contains(item.ItemName) && IsApplicable(item))
				{
					container.Add(item.ItemName);
					var cl = schema.TryGetObjectClass(item.ItemName);
					if (cl != null)
					{
						AddSuperiors(cl, container);
					}
				}
			}
		}

		/// <summary>
		/// Keeps input order and count; every name must resolve through GetObjectClass.
		/// </summary>
		private ObjectClass[] FindAllObjectClasses(ICollection<string> objectClassNames)
		{
			var classes = new ObjectClass[objectClassNames.Count];
			int i = 0;
			foreach (var item in objectClassNames)
			{
				classes[i] = schema.GetObjectClass(item);
				++i;
			}
			return classes;
		}

		/// <summary>
		/// Returns the first applicable structural class that no other applicable structural class
		/// lists among its superiors, tested with IsInSuperiors. Example: for structural classes
		/// [A, B] where B lists A, A is rejected because of B, and B is returned since A does not
		/// list B. An empty list or one with no candidate throws.
		/// </summary>
		private ObjectClass DetermineMainObjectClass(IList<ObjectClass> objectClasses)
		{
			for (int i = 0; i < objectClasses.Count; ++i)
			{
				if (objectClasses[i].Kind == ObjectClassKind.Structural &&
					IsApplicable(objectClasses[i]))
				{
					bool isMain = true;
					for (int j = 0; j < objectClasses.Count; ++j)
					{
						if (i != j &&
							objectClasses[j].Kind == ObjectClassKind.Structural &&
							IsApplicable(objectClasses[j]) &&
							objectClasses[j].IsInSuperiors(
								objectClasses[i].Name, forestName))
						{
							isMain = false;
							break;
						}
					}

					if (isMain)
					{
						return objectClasses[i];
					}
				}
			}

			// Searching for descendant object classes found nothing.
			// object class could not be found in any of descendant forest - throw error.
			throw new DirectorySchemaItemNotFoundException(ServerInfoStrings.ErrorCantFindStructuralObjectclass);
		}

		/// <summary>
		/// Maps the Get flags to relation types; with neither flag nothing can match, so false is
		/// returned without asking the container.
		/// </summary>
		private bool IsInAttributes(IAttributeContainer container, string attributeName, QueryAttributeOptions options)
		{
			AttributeRelationTypes relations = AttributeRelationTypes.None;
			if ((options & QueryAttributeOptions.GetRequiredAttributes) != 0)
			{
				relations |= AttributeRelationTypes.Required;
			}

			if ((options & QueryAttributeOptions.GetOptionalAttributes) != 0)
			{
				relations |= AttributeRelationTypes.Optional;
			}

			if (relations == AttributeRelationTypes.None)
			{
				return false;
			}

			return container.IsInAttributes(attributeName, relations, forestName);
		}

		/// <summary>
		/// Both overloads treat a null or empty forest name as no forest and accept the item;
		/// otherwise the item decides.
		/// </summary>
		private bool IsApplicable(DirectorySchemaItem item)
		{
			if (string.IsNullOrEmpty(forestName))
			{
				// If forest context is not set, all items are applicable.
				return true;
			}

			return item.IsApplicableFor(forestName);
		}

		private bool IsApplicable(DirectorySchemaItemRef itemRef)
		{
			if (string.IsNullOrEmpty(forestName))
			{
				// If forest context is not set, all items are applicable.
				return true;
			}

			return itemRef.IsApplicableFor(forestName);
		}

		#endregion


		private readonly IDirectorySchema schema;
		private readonly string forestName;
	}

	/// <summary>
	/// Static helpers for forest-name lists kept sorted with a case-insensitive ordinal comparer.
	/// </summary>
	internal static class DirectorySchemaUtils
	{
		/// <summary>
		/// Calls to this method are dropped from builds without the DEBUG symbol, so release builds
		/// skip the loop entirely.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void DebugAssertArrayIsSorted(string[] arr)
		{
			if (arr == null || arr.Length <= 1)
			{
				return;
			}

			for (int i = 1; i < arr.Length; ++i)
			{
				System.Diagnostics.Debug.Assert(
					StringComparer.OrdinalIgnoreCase.Compare(arr[i - 1], arr[i]) <= 0);
			}
		}

		/// <summary>
		/// Requires the list already sorted case-insensitively. BinarySearch returns the complement
		/// of the insertion point for a missing item, so ~index keeps the order, and names already
		/// present in any case are skipped. Example: list [a, c] with B gives index -2, ~index 1,
		/// list [a, B, c].
		/// </summary>
		public static void AddForestTo(List<string> list, IEnumerable<string> forestsToAdd)
		{
			foreach (var item in forestsToAdd)
			{
				int index = list.BinarySearch(item, StringComparer.OrdinalIgnoreCase);
				if (index < 0)
				{
					list.Insert(~index, item);
				}
			}
		}

		/// <summary>
		/// Same sorted precondition; a name not in the list is ignored, and each name removes one
		/// matching entry.
		/// </summary>
		public static void RemoveForestFrom(List<string> list, IEnumerable<string> forestsToRemove)
		{
			foreach (var item in forestsToRemove)
			{
				int index = list.BinarySearch(item, StringComparer.OrdinalIgnoreCase);
				if (index >= 0)
				{
					list.RemoveAt(index);
				}
			}
		}
	}
}
