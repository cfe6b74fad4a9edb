/*
 * Declares a dual COM interface that identifies an object by identifier, template, GUID, SID or
 * distinguished name, exposes a search result, and builds a display name for a given service
 * context.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("628343FA-E6AE-4B0E-97D8-FAE5BE54D0A7"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmObjectReference
  {
    string Identifier { get; set; }

    string Template { get; set; }

    string ObjectGuid { get; set; }

    string ObjectSid { get; set; }

    string ObjectDN { get; set; }

    IAdmSearchResult SearchResult { get; }

    bool IsRealObject { get; }

    string GetDisplayName(IAdmServiceContext context, bool detailed);
  }
}
