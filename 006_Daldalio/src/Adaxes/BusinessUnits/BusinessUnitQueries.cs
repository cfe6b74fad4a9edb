/*
 * Looks up business units in the BusinessUnits container. GetObjectBusinessUnits binds every
 * business unit, oldest first by whenCreated, and keeps the search results of those whose IsMember
 * accepts the object, so its cost grows with the number of units. FindUnitById looks for the unit
 * whose adm-ObjectID equals the given GUID string and throws a directory COM exception when none
 * exists.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessUnits
{
    internal static class BusinessUnitQueries
    {
        public static ICollection<AdmSearchResult> GetObjectBusinessUnits(IAdmObject obj)
        {
            // Membership checks run against the non-pipelined form of the object, and its client
            // context is used to bind each unit.
            obj = obj.AsNonPipelined();
            var clientContext = obj.ObjectInfo.ClientContext;

            var searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("BusinessUnits"))
                .Sort(new Adsi.AdmSortOption("whenCreated", Adsi.Utils.AdmSortDirection.Ascending))
                .Criteria(new Criteria().AddType("adm-BusinessUnit"))
                .Build();

            var result = new List<AdmSearchResult>();
            foreach (AdmSearchResult sr in searcher)
            {
                // Results that do not bind to an IAdmBusinessUnit are skipped.
                IAdmBusinessUnit? admBusinessUnit = AdmObjectBinder.BindToObject(sr, clientContext, false) as IAdmBusinessUnit;
                if (admBusinessUnit != null)
                {
                    if (admBusinessUnit.IsMember(obj))
                    {
                        result.Add(sr);
                    }
                }
            }

            return result;
        }

        public static AdmSearchResult FindUnitById(string unitId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(unitId, nameof(unitId));
            // new Guid(unitId) throws FormatException for a string that is not a GUID, before any
            // search runs.
            var result = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("BusinessUnits"))
                .AddPropertiesToLoad("objectGuid")
                .Criteria(Directory.Criteria.Criteria.Create("adm-ObjectID", new[] { new Guid(unitId) }, "adm-BusinessUnit"))
                .Build().GetFirstSearchResult();

            if (result != null)
                return result;

            throw new DirectoryComException(
                string.Format(System.Globalization.CultureInfo.CurrentCulture, Daldalio.Adaxes.Resources.Strings.ErrorBusinessUnitWithIdNotFoundTemplate, unitId),
                ComHresult.FromWin32(8240));
        }
    }
}
