/*
 * Gives a search result source over the members defined by a rules holder object, excluding the
 * GUIDs in objectsToExclude, under a client context.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.BusinessUnits;

internal interface IBusinessUnitMembersSearchResultSourceProvider
{
    ISearchResultSource GetMembersSearchResultSource(IAdmObject rulesHolder, HashSet<Guid> objectsToExclude, ClientContext clientContext);
}
