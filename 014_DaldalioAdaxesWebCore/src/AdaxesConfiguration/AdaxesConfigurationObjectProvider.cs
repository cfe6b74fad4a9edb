/*
 * Looks up business-unit configuration objects by key and binds them as backend objects through
 * the injected IDirectoryObjectProvider. The sync and async lookups share one flow.
 * CreateConfigurationObjectSearcher builds a one-level search under a well-known container,
 * filtered by key and object type. The search is run, the first hit's DN is taken, and the object
 * is rebound by that DN. No match, or a key type BuildCriteria does not handle, ends in
 * DirectoryObjectNotFoundException. Business-unit queries skip the search and come straight from a
 * well-known object.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	[ServiceRegistration(typeof(IAdaxesConfigurationObjectProvider))]
	public class AdaxesConfigurationObjectProvider : IAdaxesConfigurationObjectProvider
	{
		/// <summary>
		/// Every lookup, search and bind in this class goes through this provider.
		/// </summary>
		private readonly IDirectoryObjectProvider objectProvider;

		public AdaxesConfigurationObjectProvider(IDirectoryObjectProvider objectProvider)
		{
			this.objectProvider = objectProvider ?? throw new ArgumentNullException(nameof(objectProvider));
		}

		/// <summary>
		/// No search is needed here, because the queries object is fetched directly as a well-known
		/// directory object.
		/// </summary>
		public IBusinessUnitQueries GetBusinessUnitQueries() =>
			objectProvider.GetWellKnownObject<IBusinessUnitQueries>(WellKnownDirectoryObject.BusinessUnitQueries);

		public IBusinessUnit GetBusinessUnit(DirectoryObjectKey key)
		{
			if (key == null)
			{
				throw new ArgumentNullException(nameof(key));
			}

			// Business units are matched by object type "adm-BusinessUnit" among the direct
			// children of the business units container.
			return BindToConfigurationObject<IBusinessUnit>(key, "adm-BusinessUnit", WellKnownDirectoryObject.BusinessUnitsContainer);
		}

		public Task<IBusinessUnit> GetBusinessUnitAsync(DirectoryObjectKey key)
		{
			return BindToConfigurationObjectAsync<IBusinessUnit>(key, "adm-BusinessUnit", WellKnownDirectoryObject.BusinessUnitsContainer);
		}

		/// <summary>
		/// Whatever kind of key comes in, the result is bound through a DNDirectoryObjectKey built
		/// from the found object's DN. The search only locates the object, and the final bind
		/// always addresses it by DN.
		/// </summary>
		private T BindToConfigurationObject<T>(DirectoryObjectKey key, string objectType, WellKnownDirectoryObject wkContainer)
			where T : IAdaxesConfigurationObject
		{
			IDirectorySearcher searcher = CreateConfigurationObjectSearcher(key, objectType, wkContainer);

			DirectoryObjectDto dto;
			// The iterator is disposed before binding. Only the DN taken from the DTO is used
			// after the using block ends.
			using (IDirectorySearchResultIterator result = searcher.Execute())				
			{
				DirectoryObjectDto[] results = result.GetAll();

				if (results.Length == 0)
				{
					throw new DirectoryObjectNotFoundException();
				}

				// SizeLimit is set to 1, so this is the only result the search can return.
				dto = results[0];
			}

			return objectProvider.GetBackendObject<T>(new DNDirectoryObjectKey(dto.DN));
		}

		private async Task<T> BindToConfigurationObjectAsync<T>(DirectoryObjectKey key, string objectType, WellKnownDirectoryObject wkContainer)
			where T : IAdaxesConfigurationObject
		{
			IDirectorySearcher searcher = CreateConfigurationObjectSearcher(key, objectType, wkContainer);

			DirectoryObjectDto dto;
			using (IDirectorySearchResultIterator result = searcher.Execute())
			{
				// Same steps as the synchronous version, but reading the results and binding are
				// both awaited.
				DirectoryObjectDto[] results = await result.GetAllAsync();

				if (results.Length == 0)
				{
					throw new DirectoryObjectNotFoundException();
				}

				dto = results[0];
			}

			return await objectProvider.GetBackendObjectAsync<T>(new DNDirectoryObjectKey(dto.DN));
		}

		private IDirectorySearcher CreateConfigurationObjectSearcher(DirectoryObjectKey key, string objectType, WellKnownDirectoryObject wkContainer)
		{
			// deep: false limits the search to direct children of the container, so objects nested
			// deeper are not found.
			IDirectorySearcher searcher = objectProvider.GetWellKnownObjectFast(wkContainer).FindChildObject(deep: false);
			searcher.Criteria = BuildCriteria(key, objectType);
			// One result is enough, because the key identifies a single object.
			searcher.SizeLimit = 1;
			searcher.CreateObjectParameters = new CreateDirectoryObjectDtoParameters();
			return searcher;
		}

		private static Criteria BuildCriteria(DirectoryObjectKey key, string objectType)
		{
            CriteriaItem keyCriteria;

			// A null key matches no type pattern and falls to the default branch, which reports
			// the object as not found.
			switch (key)
			{					
				// A GUID key matches on either objectGuid or adm-ObjectID. This lets one GUID find
				// the object by either identifier.
				case GuidDirectoryObjectKey guidKey:
					keyCriteria = new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.Or,
						Items =
						{
							SimpleCriteriaItem.CreateEqual("objectGuid", guidKey.ObjectGuid),
							SimpleCriteriaItem.CreateEqual("adm-ObjectID", guidKey.ObjectGuid)
						}
					};
					break;
				case DNDirectoryObjectKey dnKey:
					// The DN is compared as its string form against distinguishedName.
					keyCriteria = SimpleCriteriaItem.CreateEqual("distinguishedName", dnKey.GetDN().ToString());
					break;
				default:
					throw new DirectoryObjectNotFoundException();					
			}

			// The key condition is combined with the object type, so an object whose key matches
			// but whose type differs is not returned.
			return new Criteria(keyCriteria, objectType);
		}
	}
}
