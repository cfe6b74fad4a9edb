/*
 * Reads attribute friendly names for one language and the schema change counter from the
 * management service through AdmAttributeFriendlyNamesProvider, then copies the names into
 * AttributeFriendlyNames objects. Entries without an attribute name are dropped, and type-specific
 * names are folded into a case-insensitive dictionary keyed by object type.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Adsi = Daldalio.Adaxes.Interop.Adsi.Management;
using IAttributeFriendlyNamesProvider = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.IAttributeFriendlyNamesProvider;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
  /// <inheritdoc />
  [ServiceRegistration(typeof(IAttributeFriendlyNamesProvider))]
  public class AttributeFriendlyNamesProvider :
    BaseAdsiAdapter<IAdmService>, IAttributeFriendlyNamesProvider
  {
    /// <inheritdoc />
    public AttributeFriendlyNamesProvider(IAdmService adaptee, AdsiAdapterContext context)
      : base(adaptee, context)
    {
    }

    /// <inheritdoc />
    public long GetUsnChanged()
    {
      var value = new AdmAttributeFriendlyNamesProvider()
        .GetUsnChanged(Adaptee);
      // The service returns a large integer value, and AdsLargeInteger.ToInt64 turns it into the
      // 64-bit number callers compare.
      return AdsLargeInteger.ToInt64(value);
    }

    /// <inheritdoc />
    public AttributeFriendlyNames[] GetAttributeFriendlyNames(string language)
    {
      var source = new AdmAttributeFriendlyNamesProvider()
        .GetAttributeFriendlyNames(Adaptee, language);
      // A null result from the service is passed on as null, not as an empty array, so callers
      // must handle both.
      if (source == null)
        return null;

      // Source length is only an upper bound for the capacity, because entries with no attribute
      // name are skipped below.
      var target = new List<AttributeFriendlyNames>(source.Length);
      
      foreach (Interop.Adsi.Management.IAdmAttributeFriendlyNames item in source)
      {
        if (string.IsNullOrEmpty(item.AttributeName))
          continue;

        // The ordinal ignore-case comparer makes "User" and "user" one key, so only the first of
        // them survives the duplicate check below.
        var dictionary = new Dictionary<string, string>(
          item.TypeSpecificFriendlyNames.Length, StringComparer.OrdinalIgnoreCase);
        AttributeFriendlyNames names;
        
        // Pairs with an empty object type or an empty friendly name are skipped, and for a
        // repeated object type the first name wins; e.g. "user"→"Login" then "USER"→"Account"
        // keeps "Login".
        foreach (Interop.Adsi.Management.IAdmTypeSpecificAttributeFriendlyName appliedTo in item.TypeSpecificFriendlyNames)
          if (!string.IsNullOrEmpty(appliedTo.ObjectType)
            && !string.IsNullOrEmpty(appliedTo.FriendlyName)
            && !dictionary.ContainsKey(appliedTo.ObjectType))
              dictionary.Add(appliedTo.ObjectType, appliedTo.FriendlyName);

        // The generic friendly name is passed through unchecked, so it may be null or empty.
        names = new AttributeFriendlyNames(
          item.AttributeName, item.GenericFriendlyName, dictionary);
        target.Add(names);
      }

      return target.ToArray();
    }
  }
}
