/*
 * Describes a legacy change to one license's assignment and its per-service state.
 */
using System;

#nullable disable
namespace Daldalio.Adaxes.Web.Core.Directory.Microsoft365
{
  /// <summary>Should be removed in future versions.</summary>
  [Obsolete]
  public class M365LicenseModificationLegacy
  {
    public string SkuPartNumber { get; set; }

    public bool Assigned { get; set; }

    public string[] EnabledServices { get; set; }

    public string[] DisabledServices { get; set; }

    /// <summary>
    /// The enabled list is checked first, so a name in both lists gives true. Matching ignores
    /// case, so "exchange" matches "Exchange". A name in neither list gives null.
    /// </summary>
    public bool? GetServiceAssignedModification(string serviceName)
    {
      if (this.EnabledServices != null && Daldalio.Adaxes.Utils.CollectionExtensions.IsContains<string>(this.EnabledServices, serviceName, StringComparer.OrdinalIgnoreCase))
        return new bool?(true);
      if (this.DisabledServices != null && Daldalio.Adaxes.Utils.CollectionExtensions.IsContains<string>(this.DisabledServices, serviceName, StringComparer.OrdinalIgnoreCase))
        return new bool?(false);
      return new bool?();
    }

    /// <summary>
    /// True when no enabled services are listed, whether the array is null or empty.
    /// </summary>
    public bool GetDefaultAssignedValue() => this.EnabledServices == null || this.EnabledServices.Length == 0;
  }
}
