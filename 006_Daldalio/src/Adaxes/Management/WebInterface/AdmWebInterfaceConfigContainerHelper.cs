/*
 * Finds and binds the objects stored one level below the web interface configuration container,
 * which BackendInfo resolves by name. Each lookup is a search that loads only the object class and
 * object GUID, then binds the results with AdmObjectBinder. Both the plain container and its
 * pipelined counterpart call these helpers. WebInterfaceConfigsToJson either returns a built-in
 * configuration looked up by id or joins each stored configuration's own JSON into one array.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace Daldalio.Adaxes.Management.WebInterface
{
	internal class AdmWebInterfaceConfigContainerHelper
	{
		public static IAdmDirectoryChangesTracker GetChangesTracker (IAdmObject admObject)
		{
			// Changes under the container's path are tracked only for the container itself, the
			// web interface configurations and the common sign-in configuration.
			string[] SupportedObjectTypes = new string[] { "adm-WebUIConfigurationContainer", "adm-WebUITypeConfiguration", "adm-WebUICommonSignInConfiguration" };

			return new AdmDirectoryChangesTracker(admObject.ObjectInfo.Path, SupportedObjectTypes);
		}

		public static IAdmCommonSignInConfiguration GetCommonSignInConfig (ClientContext clientContext, bool pipelined)
		{
			var configContainerAdsPath = BackendInfo.GetContainerPath("WebUIConfigurationContainer");

			AdmSearchResult[] configObjects;

			using (ISearchResultIterator searchResultIterator = DirectorySearcherBuilder
				.Default(clientContext, pipelined, configContainerAdsPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.AddPropertiesToLoad(Ldap.AttributeNames.ObjectClass, Ldap.AttributeNames.ObjectGuid)
				.Criteria(new Criteria()
					.AddType("adm-WebUICommonSignInConfiguration")
				)
				.Build()
				.ExecuteSearch())
			{
				configObjects = searchResultIterator.FetchAll();
			}

			// Returns null when no common sign-in object exists. If several exist, only the first
			// in search order is bound.
			if (configObjects.Length == 0)
			{
				return null;
			}

			return (IAdmCommonSignInConfiguration)AdmObjectBinder.BindToObject(configObjects[0], clientContext, pipelined);
		}

		public static IAdmWebInterfaceConfiguration[] GetWebInterfaceConfigs (ClientContext clientContext, bool pipelined)
		{
			var configContainerAdsPath = BackendInfo.GetContainerPath("WebUIConfigurationContainer");

			AdmSearchResult[] configObjects;

			using (ISearchResultIterator searchResultIterator = DirectorySearcherBuilder
				.Default(clientContext, pipelined, configContainerAdsPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.AddPropertiesToLoad(Ldap.AttributeNames.ObjectClass, Ldap.AttributeNames.ObjectGuid)
				.Criteria(new Criteria()
					.AddType("adm-WebUITypeConfiguration")
				)
				.Build()
				.ExecuteSearch())
			{
				configObjects = searchResultIterator.FetchAll();
			}

			List<IAdmWebInterfaceConfiguration> result = new List<IAdmWebInterfaceConfiguration>(configObjects.Length);

			foreach (var configObject in configObjects)
			{
				// Bound in search order; the resulting array has one entry per search result.
				IAdmWebInterfaceConfiguration configBase = (IAdmWebInterfaceConfiguration)AdmObjectBinder.BindToObject(configObject, clientContext, pipelined);
				result.Add(configBase);
			}

			return result.ToArray();
		}

		public static IAdmTop GetConfiguration (ClientContext clientContext, bool pipelined, string nameOrId)
		{
			// Always matches the common name. When the text also parses as a GUID, the web
			// interface type id and the object GUID are added under OR. For example, "HelpDesk" is
			// matched by cn only, while a GUID string matches an object whose cn, type id or
			// objectGuid equals it.
			var criteriaItem = new CompoundCriteriaItem()
			{
				Items =
				{
					SimpleCriteriaItem.CreateEqual(Ldap.AttributeNames.CN, nameOrId)
				},
				LogicalOperator = LogicalOperator.Or
			};

			if (Guid.TryParse(nameOrId, out var id))
			{
				criteriaItem.Add(SimpleCriteriaItem.CreateEqual("adm-WebUITypeID", id));
				criteriaItem.Add(SimpleCriteriaItem.CreateEqual(Ldap.AttributeNames.ObjectGuid, id));
			}

			var criteria = new Criteria()
				.AddType("*", criteriaItem);

			var configContainerAdsPath = BackendInfo.GetContainerPath("WebUIConfigurationContainer");

			var configContainerSearcher = DirectorySearcherBuilder
				.Default(clientContext, pipelined, configContainerAdsPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.AddPropertiesToLoad(Ldap.AttributeNames.ObjectClass, Ldap.AttributeNames.ObjectGuid)
				.Criteria(criteria)
				.Build();

			AdmSearchResult configSearchResult = null;

			using (ISearchResultIterator searchResultIterator = configContainerSearcher.ExecuteSearch())
			{
				// Only the first match is used. Any further matches are ignored.
				if (searchResultIterator.MoveNext())
				{
					configSearchResult = searchResultIterator.Current;
				}
			}

			if (configSearchResult == null)
			{
				throw new Adsi.Exceptions.DirectoryComException(string.Format(
						CultureInfo.CurrentCulture,
						ManagementStrings.ErrorWebInterfaceNotExistTemplate,
						nameOrId),
					ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT));
			}

			IAdmObject configObject = AdmObjectBinder.BindToObject(configSearchResult, clientContext, pipelined);

			// A search hit that cannot be bound is reported with the same not-found error as no
			// hit at all.
			if (configObject == null)
			{
				throw new Adsi.Exceptions.DirectoryComException(string.Format(
						CultureInfo.CurrentCulture,
						ManagementStrings.ErrorWebInterfaceNotExistTemplate,
						nameOrId),
					ComHresult.FromWin32(Win32Error.ERROR_DS_NO_SUCH_OBJECT));
			}

			return configObject;
		}

		public static IAdmTop GetConfiguration (ClientContext clientContext, bool pipelined, Func<IAdmTop, bool> predicate)
		{
			var configContainerAdsPath = BackendInfo.GetContainerPath("WebUIConfigurationContainer");

			using (ISearchResultIterator searchResultIterator = DirectorySearcherBuilder
				.Default(clientContext, pipelined, configContainerAdsPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.AddPropertiesToLoad(Ldap.AttributeNames.ObjectClass, Ldap.AttributeNames.ObjectGuid)
				.Criteria(new Criteria()
					.AddTypes(new string[] { "adm-WebUITypeConfiguration", "adm-WebUICommonSignInConfiguration" }))
				.Build()
				.ExecuteSearch())
			{
				// Objects are bound one by one and the iterator is disposed on the early return.
				// Exceptions thrown by the predicate propagate to the caller.
				while (searchResultIterator.MoveNext())
				{
					IAdmTop obj = AdmObjectBinder.BindToObject(searchResultIterator.Current, clientContext, pipelined);
					if (predicate(obj))
					{
						return obj;
					}
				}
			}

			return null;
		}

		public static IAdmWebInterfaceConfiguratorSettings GetConfiguratorSettings (IAdmObject admObject)
		{
			// The factory supplies a fresh default settings object for the deserializer to return
			// in place of a stored value.
			return WebInterfaceCommonConfigHelper.DeserializeValue<AdmWebInterfaceConfiguratorSettings>(
				admObject,
				"adm-ConfiguratorSettings",
				() => new AdmWebInterfaceConfiguratorSettings());
		}

		public static void SetConfiguratorSettings (IAdmObject admObject, IAdmWebInterfaceConfiguratorSettings value)
		{
			WebInterfaceCommonConfigHelper.SerializeValue(admObject, "adm-ConfiguratorSettings", value);
		}
		
		public static string WebInterfaceConfigsToJson (IAdmObject obj, string paramsJson)
		{
			if (!paramsJson.IsNullOrEmpty())
			{
				var configContainerJsonParams =
					paramsJson.IsNullOrEmpty()
						? new WebInterfaceConfigContainerJsonParams()
						: ConfigObjectJsonParamsBase.FromJson<WebInterfaceConfigContainerJsonParams>(paramsJson);

				// A built-in id returns that built-in configuration instead of any stored ones.
				// Combining it with an element selection throws NotSupportedException.
				if (configContainerJsonParams.BuiltinConfigId != null)
				{
					if (!configContainerJsonParams.Elements.IsNullOrEmpty())
					{
						throw new NotSupportedException();
					}
					// Serialized for the caller's client version, which is null when there is no
					// client context.
					return JsonSerializationHelper.Serialize(GetBuiltInConfiguration(configContainerJsonParams.BuiltinConfigId.Value), obj.ObjectInfo.ClientContext?.ClientVersion);
				}
			}

			var configs = GetWebInterfaceConfigs(obj.ObjectInfo.ClientContext, obj.Pipelined);
			// No stored configurations gives an empty string rather than an empty JSON array.
			if (configs.IsNullOrEmpty())
			{
				return string.Empty;
			}

			var configObjectJsons = new List<JsonElement>();
			foreach (IAdmWebInterfaceConfiguration config in configs)
			{
				// Each configuration serializes itself with the same parameters, and its output is
				// parsed back so the results can be joined into one array.
				using var jsonDocument = JsonDocument.Parse(((IAdmConfigObjectJson)config).ToJson(paramsJson));
				// Clone is required because the JsonDocument is disposed at the end of each
				// iteration, which would invalidate its root element.
				configObjectJsons.Add(jsonDocument.RootElement.Clone());
			}

			return JsonSerializationHelper.Serialize(configObjectJsons);
		}

		private static WebInterfaceConfigurationDtoBase GetBuiltInConfiguration (Guid configId)
		{
			// Unknown ids raise DirectoryObjectNotFoundException, with the id written in
			// hyphenated "D" form using the invariant culture.
			if (!BuiltinWebInterfaceConfigurationCreatorBase.GetBuiltinConfigurationCreators().TryGetValue(configId, out var builtinConfigurationCreator))
			{
				throw new Adsi.Exceptions.DirectoryObjectNotFoundException(string.Format(
					CultureInfo.CurrentCulture,
					ManagementStrings.ErrorWebUIConfigIdNotBuiltInTemplate,
					configId.ToString("D", CultureInfo.InvariantCulture)));
			}
			return builtinConfigurationCreator.CreateConfigDto();
		}
	}
}
