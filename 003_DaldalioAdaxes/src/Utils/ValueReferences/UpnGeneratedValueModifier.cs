/*
 * Supplies the suffix policy for the base UPN modifier: a default suffix plus an optional list of
 * allowed suffixes, both compared case-insensitively. The constructor copies and sorts the list
 * once so that each IsSuffixAllowed call can binary-search it, and a null list makes every suffix
 * acceptable.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
  public class UpnGeneratedValueModifier : UpnGeneratedValueModifierBase
  {
    #region Constructor
    public UpnGeneratedValueModifier(Directory.DirectoryTypes directoryTypes, string defaultSuffix, IEnumerable<string> allowedSuffixes)
      : base(directoryTypes)
    {
      this.defaultSuffix = defaultSuffix;
      // The list is copied into an array so that sorting it here does not reorder the caller's
      // collection.
      this.allowedSuffixes = allowedSuffixes != null ? System.Linq.Enumerable.ToArray(allowedSuffixes) : null;

      // The array must be sorted with the same comparer that BinarySearch uses below, or search
      // results are undefined.
      if (allowedSuffixes != null)
        Array.Sort(this.allowedSuffixes, StringComparer.OrdinalIgnoreCase);
    }
    #endregion

    #region Overridden
    protected override string GetDefaultSuffix()
    {
      return defaultSuffix;
    }

    protected override bool IsSuffixAllowed(string suffix)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(suffix, "suffix");

      // The default suffix is accepted even when the allowed list does not contain it.
      if (StringComparer.OrdinalIgnoreCase.Equals(defaultSuffix, suffix))
        return true;

      if (allowedSuffixes == null)
        return true;

      return Array.BinarySearch(allowedSuffixes, suffix, StringComparer.OrdinalIgnoreCase) >= 0;
    }
    #endregion

    #region Fields
    readonly string defaultSuffix;
    readonly string[] allowedSuffixes;
    #endregion
  }
}
