/*
 * Describes one virtual criteria property: its name, syntax, whether it is multi-valued, its
 * directory kind, whether it may be empty, which object types it applies to and how its display
 * name is chosen. Display names are resolved through LocalizationContext.Current from a default
 * resource ID. A per-object-type override from the custom map replaces that default when one
 * applies.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Criteria
{
  internal class CriteriaVirtualPropertyDef
  {
    public CriteriaVirtualPropertyDef(string name, SyntaxType syntax, bool multiValued, ICollection<string> objectTypes, DirectoryTypes directoryType, bool canBeEmpty, InjectableResourceId displayNameId, Dictionary<string, InjectableResourceId> customDisplayNameIds = null)
    {
      this.Name = name;
      this.Syntax = syntax;
      this.MultiValued = multiValued;
      if (objectTypes != null)
      {
        // The set is a case-insensitive copy. A null collection leaves the set null, which
        // CanBeInObjectType treats as "applies to every type".
        this.PossibleObjectTypes = new HashSet<string>(objectTypes, StringComparer.OrdinalIgnoreCase);
      }
      this.DirectoryType = directoryType;
      this.CanBeEmpty = canBeEmpty;
      this.DisplayNameId = displayNameId;
      this.CustomDisplayNameIds = customDisplayNameIds;
    }

    public string Name { get; }
    public SyntaxType Syntax { get; }
    public bool MultiValued { get; }
    public DirectoryTypes DirectoryType { get; }
    public bool CanBeEmpty { get; }

    private InjectableResourceId DisplayNameId { get; }
    private Dictionary<string, InjectableResourceId> CustomDisplayNameIds { get; }
    private HashSet<string> PossibleObjectTypes { get; }

    public bool CanBeInObjectType(string objectTypeName)
    {
      if (this.PossibleObjectTypes == null)
      {
        // With no list of allowed types, the property fits any object type.
        return true;
      }

      // The all-types name is allowed only if the set holds an empty-string entry. For example,
      // {"user", ""} allows it, but {"user"} does not.
      if (Criteria.IsAllTypesName(objectTypeName))
      {
        return this.PossibleObjectTypes.Contains(string.Empty);
      }

      return this.PossibleObjectTypes.Contains(objectTypeName);
    }

    public string GetDisplayName(string objectType)
    {
      InjectableResourceId id = this.DisplayNameId;
      InjectableResourceId customId;
      // The override is used only for a non-empty type that has an entry in the custom map. In
      // every other case the default ID stays.
      if (!string.IsNullOrEmpty(objectType)
        && this.CustomDisplayNameIds != null
        && this.CustomDisplayNameIds.TryGetValue(objectType, out customId))
      {
        id = customId;
      }
      return LocalizationContext.Current.GetString(id);
    }

    public string GetDisplayName(string[] objectTypes)
    {
      InjectableResourceId id = this.DisplayNameId;
      // With no overrides or no types, the default name is returned.
      if (this.CustomDisplayNameIds == null || objectTypes == null || objectTypes.Length == 0)
      {
        return LocalizationContext.Current.GetString(id);
      }

      // Get common display name ID for all specified object types.
      InjectableResourceId? commonId = null;
      // Each type maps to its custom ID or to the default ID. One shared ID is used only if every
      // type agrees; the first mismatch falls back to the default. For example, "user" overridden
      // to A and "contact" not overridden gives A versus the default, so the default name is used.
      foreach (string objectType in objectTypes)
      {
        InjectableResourceId customId;
        if (!this.CustomDisplayNameIds.TryGetValue(objectType, out customId))
        {
          customId = id;
        }

        if (!commonId.HasValue)
        {
          commonId = customId;
        }
        else if (commonId.Value != customId)
        {
          commonId = null;
          break;
        }
      }

      if (commonId.HasValue)
      {
        id = commonId.Value;
      }
      return LocalizationContext.Current.GetString(id);
    }
  }
}
