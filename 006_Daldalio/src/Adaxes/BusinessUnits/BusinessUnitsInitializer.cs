/*
 * At startup, makes sure the business units container and the business unit queries container
 * exist and are registered, turning failures into an InitializationException that names the
 * container. Only when the init context reports a start after the checked upgrade does it then
 * walk the containers nested under the business units container and give each one an object-ID
 * attribute taken from its GUID.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.BusinessUnits
{
	static class BusinessUnitsInitializer
	{
		internal static void Startup(InitializationContext initContext)
		{
			//Ensure that basic containers exist.
			//The containers have to exist for ensuring of correct Objects schema.
			//The containers must be registered if wasn't registered correctly before

			try
			{
				WellKnownContainerManager.EnsureExistsAndRegistered(
					BackendInfo.GetContainerPath("BusinessUnits"),
					"container", BackendStrings.BackendContainerDescriptionBusinessUnits,
					"BusinessUnits");
			}
			catch (COMException e)
			{
				// Only COM errors are wrapped here; any other exception from the first container
				// leaves the method unchanged.
				throw new InitializationException(
					string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCreateContainerTemplate,
					FormattedMessageUtils.EncloseConfigObjectName("CN=Business Units")),
					e);
			}

			AdsPath queriesContainerPath = BackendInfo.GetContainerPath("BusinessUnitQueries");

			try
			{
				WellKnownContainerManager.EnsureExistsAndRegistered(
					queriesContainerPath,
					"adm-BusinessUnitQueries", null,
					"BusinessUnitQueries");
			}
			catch (Exception e)
			{
				// The message names the queries container by the leaf RDN of its configured DN
				// rather than by a fixed name.
				DN dn = new DN(queriesContainerPath.DN);
				throw new InitializationException(
					string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCreateContainerTemplate,
					FormattedMessageUtils.EncloseConfigObjectName(dn.Leaf.ToString())),
					e);
			}

			if (initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20261))
			{
				// Business units containers should have adm-ObjectId attribute.
				EnsureBusinessUnitsContainersHasObjectIdAttr();
			}
		}

		private static void EnsureBusinessUnitsContainersHasObjectIdAttr()
		{
			var buContainerPath = BackendInfo.GetContainerPath("BusinessUnits");
			var buContainerDn = new Ldap.DN(buContainerPath.DN);

			var searcher = DirectorySearcherBuilder.Default(buContainerPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
				.AddPropertiesToLoad("objectClass", "objectGuid")
				.Criteria(new Directory.Criteria.Criteria().AddType("container", (Directory.Criteria.CriteriaItem)null)).Build();

			foreach (var searchResult in searcher)
			{
				// A subtree search also returns the base object itself, so this skip limits
				// changes to the nested containers.
				if (new DN(searchResult.GetObjectDN()).Equals(buContainerDn))
					continue;

				var container = AdmObjectBinder.BindToObject(searchResult, null, false);
				// The class is attached before the attribute is written to the container.
				AdsiHelper.EnsureObjectClassAttached(container,
					"adm-ConfigObjectWithId");
				// An existing ID is never overwritten, so repeated runs keep it; SetInfoEx commits
				// only this attribute.
				if (!AdsiHelper.DoesAttributeExist(container,
					"adm-ObjectID"))
				{
					((IADs)container).Put("adm-ObjectID",
						container.ObjectInfo.ObjectGuid.ToByteArray());
					((IAdmTop)container).SetInfoEx(new object[] { "adm-ObjectID" });
				}
			}
		}
	}
}
