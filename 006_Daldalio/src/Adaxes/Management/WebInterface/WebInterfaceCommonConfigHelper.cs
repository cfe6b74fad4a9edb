/*
 * Converts the web interface, common sign-in and REST API configuration objects to and from JSON
 * DTOs, with most settings stored on the directory object as XML-serialized string attributes. A
 * read parses the JSON parameters and maps the requested element names to attribute names. It
 * loads those attributes with one GetInfoEx call, then fills a DTO element by element through a
 * ReadConfigurationContext, optionally collecting the objects the settings refer to. A write
 * deserializes the DTO and, for each element present, merges it into the stored settings and Puts
 * the result; one SetInfo at the end commits everything. DeserializeValue and SerializeValue run
 * hooks on ConfigurationSettingsContainer values: references are resolved after reading, and web
 * UI type names become ids before writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CustomCommands;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Management.WebInterface.Actions;
using Daldalio.Adaxes.Management.WebInterface.Browsing;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Reports;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Management.WebInterface;

internal static class WebInterfaceCommonConfigHelper
{
	/// <summary>
	/// State for one read pass: the DTO being filled, the source object, the optional element
	/// filter, the optional referenced-object dictionary and the DTO conversion options.
	/// ReadCommonElements and the type-specific Read methods all fill the same Config.
	/// </summary>
	private class ReadConfigurationContext<T> where T : WebInterfaceConfigurationDtoBase, new()
	{
		public T Config { get; }

		public IAdmObject Object { get; }

		/// <summary>
		/// Null unless referenced objects were requested; getters pass it down to DeserializeValue,
		/// which adds entries only when it is non-null.
		/// </summary>
		public Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> ReferencedObjects { get; }

		public WebInterfaceConvertToDtoOptions ConvertToDtoOptions { get; }

		/// <summary>
		/// Null means no filter, so every element counts as requested.
		/// </summary>
		private HashSet<string> Elements { get; }

		public ReadConfigurationContext(IAdmObject obj, string[] elements, bool includeReferencedObjects, bool returnReferencesToUnavailableObjects)
		{
			Config = new T();
			Object = obj;
			// A null or empty elements array leaves Elements null. The set is case-insensitive, so
			// a request for "Logo" matches the "logo" checks in the Read methods.
			if (!elements.IsNullOrEmpty())
			{
				Elements = new HashSet<string>(elements, StringComparer.OrdinalIgnoreCase);
			}
			if (includeReferencedObjects)
			{
				// The same dictionary instance is put on the DTO, so references added while the
				// elements are read appear in the serialized output without a separate copy step.
				ReferencedObjects = new Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto>();
				Config.ReferencedObjects = ReferencedObjects;
			}
			// Starts from None and adds flags; these options are later passed to the ToDto calls
			// that take references, such as operations, navigation and access control.
			ConvertToDtoOptions = WebInterfaceConvertToDtoOptions.None;
			if (returnReferencesToUnavailableObjects)
			{
				ConvertToDtoOptions |= WebInterfaceConvertToDtoOptions.ReturnReferencesToUnavailableObjects;
			}
		}

		/// <summary>
		/// True for every name when no filter was given; otherwise the name must be in the
		/// requested set, compared case-insensitively.
		/// </summary>
		public bool IsElementRequested(string elementName)
		{
			return Elements == null || Elements.Contains(elementName);
		}
	}

	/// <summary>
	/// Lazily built, case-insensitive map from web UI type configuration names to their type ids.
	/// It is loaded from the directory on the first lookup and kept for the life of the instance,
	/// so a lookup costs at most one search per instance.
	/// </summary>
	private class WebUITypesLookup
	{
		private Dictionary<string, Guid> nameToIdMap;

		public Guid? GetWebUITypeId(string name)
		{
			EnsureInitialized();
			// A name that matches no configuration gives null rather than throwing, and callers
			// then keep the input unchanged.
			if (!nameToIdMap.TryGetValue(name, out var value))
			{
				return null;
			}
			return value;
		}

		private void EnsureInitialized()
		{
			if (nameToIdMap != null)
			{
				return;
			}
			nameToIdMap = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
			// One-level search under the web UI configuration container, limited to objects of the
			// type configuration class and loading only the type id attribute.
			foreach (AdmSearchResult item in DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("WebUIConfigurationContainer")).Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL).AddPropertiesToLoad(new string[1] { "adm-WebUITypeID" })
				.Criteria(new Criteria().AddType("adm-WebUITypeConfiguration"))
				.Build())
			{
				string name = item.Name;
				// Entries without the id attribute are skipped. For duplicate names the first
				// result wins, because Add on an existing key would throw.
				if (item.Properties.Contains("adm-WebUITypeID"))
				{
					// The attribute holds raw bytes, which are turned into a Guid.
					Guid value = new Guid((byte[])item.Properties["adm-WebUITypeID"].Value);
					if (!nameToIdMap.ContainsKey(name))
					{
						nameToIdMap.Add(name, value);
					}
				}
			}
		}
	}

	private class BeforeSerializationContext : IBeforeSerializationContext
	{
		private readonly WebUITypesLookup webUITypesLookup = new WebUITypesLookup();

		/// <summary>
		/// Replaces a web UI type name with its id string. Null or empty input and any text that is
		/// not a known name, including a value that is already an id, come back unchanged. A known
		/// name comes back in the "D" format, 36 characters of lowercase hex digits and hyphens.
		/// </summary>
		public string ConvertToWebUITypeId(string nameOrId)
		{
			if (string.IsNullOrEmpty(nameOrId))
			{
				return nameOrId;
			}
			Guid? webUITypeId = webUITypesLookup.GetWebUITypeId(nameOrId);
			if (!webUITypeId.HasValue)
			{
				return nameOrId;
			}
			return webUITypeId.Value.ToString("D", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Collects the object references that settings report during their AfterDeserialization hook,
	/// resolves them in one batch and can copy them into the referenced-object dictionary. It also
	/// builds report arguments from stored XML for settings that hold report definitions.
	/// </summary>
	private class AfterDeserializationContext : IAfterDeserializationContext, IReportArgumentsBuilder
	{
		private readonly string serializedValue;

		private readonly ClientContext clientContext;

		/// <summary>
		/// The calls must come in this order: the Add methods during the hook, then
		/// ResolveAdmObjectReferences, then optionally AddReferencedObjectsTo.
		/// </summary>
		private readonly List<AdmObjectReference> refsToResolve = new List<AdmObjectReference>();

		public string SerializedValue => serializedValue;

		public AfterDeserializationContext(string serializedValue, ClientContext clientContextArg)
		{
			this.serializedValue = serializedValue;
			clientContext = clientContextArg;
		}

		/// <summary>
		/// A null collection is ignored and null items inside it are skipped, so the resolver never
		/// sees nulls.
		/// </summary>
		public void AddAdmObjectReferencesToResolve(ICollection<AdmObjectReference> items)
		{
			if (items == null)
			{
				return;
			}
			foreach (AdmObjectReference item in items)
			{
				if (item != null)
				{
					refsToResolve.Add(item);
				}
			}
		}

		public void AddAdmObjectReferencesToResolve(AdmObjectReference item)
		{
			if (item != null)
			{
				refsToResolve.Add(item);
			}
		}

		/// <summary>
		/// Builds report arguments bound to the object's client context. A null or empty reportId
		/// throws ArgumentNullException, and a missing client context throws
		/// InvalidOperationException. A null or empty element leaves the arguments as the
		/// constructor made them.
		/// </summary>
		public IAdmReportArguments CreateReportArguments(string reportId, XElement reportArgumentsElement)
		{
			if (string.IsNullOrEmpty(reportId))
			{
				throw new ArgumentNullException("reportId");
			}
			if (clientContext == null)
			{
				throw new InvalidOperationException();
			}
			AdmReportArguments admReportArguments = new AdmReportArguments(reportId, clientContext);
			if (reportArgumentsElement != null && !reportArgumentsElement.IsEmpty)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					// The element is written to a memory stream and read back through an XmlReader
					// so the arguments can use their own ReadXml, skipping comments and processing
					// instructions.
					reportArgumentsElement.Save(stream);
					// The stream must be rewound after Save; otherwise the reader starts at the
					// end and finds no content.
					stream.Seek(0L, SeekOrigin.Begin);
					XmlReaderSettings settings = new XmlReaderSettings
					{
						IgnoreComments = true,
						IgnoreProcessingInstructions = true
					};
					using XmlReader reader = XmlReader.Create(stream, settings);
					// MoveToContent moves the reader onto the root element, past the XML
					// declaration and whitespace, which ReadXml expects.
					reader.MoveToContent();
					admReportArguments.ReadXml(reader);
				}
			}
			return admReportArguments;
		}

		public void ResolveAdmObjectReferences()
		{
			// Skips the resolver call when no settings reported any references.
			if (refsToResolve.Count >= 1)
			{
				AdmObjectReferenceResolver.Instance.ResolveObjectReferences(refsToResolve);
			}
		}

		/// <summary>
		/// Copies the resolved references into the caller's dictionary. References with a template
		/// are skipped. ToDirectoryObjectKey is called with throwOnNotFound set, and a key already
		/// present is not looked up again, so an object referenced from several settings gives one
		/// entry. A null result from GetReferencedObject is not stored.
		/// </summary>
		public void AddReferencedObjectsTo(Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> container)
		{
			foreach (AdmObjectReference reference in refsToResolve)
			{
				if (!string.IsNullOrEmpty(reference.Template))
				{
					continue;
				}
				DirectoryObjectKey key = ((IAdmObjectReference)reference).ToDirectoryObjectKey(throwOnNotFound: true);
				if (key != null && !container.ContainsKey(key))
				{
					ReferencedObjectInfoDto referencedObjectInfoDto = ((IAdmObjectReference)reference).GetReferencedObject(ServiceContext.Instance);
					if (referencedObjectInfoDto != null)
					{
						container.Add(key, referencedObjectInfoDto);
					}
				}
			}
		}
	}

	/// <summary>
	/// Error code passed with every DirectoryComException that SetTranslations throws for invalid
	/// translation input.
	/// </summary>
	private const int AdsBadParameter = -2147463160;

	/// <summary>
	/// Maps the JSON element names, compared case-insensitively, to the attribute names that must
	/// be fetched. A requested element missing from this map throws KeyNotFoundException when
	/// FetchProperties enumerates the projection.
	/// </summary>
	private static readonly Dictionary<string, string> elementToPropertyMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
	{
		{ "name", "name" },
		{ "id", "adm-WebUITypeID" },
		{ "initialBuiltInId", "adm-BuiltinObjectGuid" },
		{ "enabled", "adm-Enabled" },
		{ "displayName", "displayName" },
		{ "priority", "adm-Priority" },
		{ "accessControlForUsers", "adm-WebUIAccessControlForUsers" },
		{ "accessControlForWebServers", "adm-WebUIAccessControlForWebServers" },
		{ "components", "adm-WebUIComponents" },
		{ "accountAndPasswordStatuses", "adm-WebUIBrowsingAccountPasswordStatus" },
		{ "userImages", "adm-WebUIBrowsingUserImages" },
		{ "formsAndViews", "adm-WebUIManagementFormsViews" },
		{ "operations", "adm-WebUIManagementOperations" },
		{ "executionLog", "adm-WebUIManagementExecutionLog" },
		{ "autoLogon", "adm-WebUISignInAutoLogon" },
		{ "bruteForceProtection", "adm-WebUISignInBruteForceProtection" },
		{ "signInUsernameSettings", "adm-WebUISignInUsernameSettings" },
		{ "signInPageCustomization", "adm-WebUISignInPageCustomization" },
		{ "helpAndSupportLinks", "adm-WebUIHelpSupportLink" },
		{ "logo", "adm-WebUIDesignLogo" },
		{ "favicon", "adm-WebUIDesignFavicon" },
		{ "colors", "adm-WebUIDesignColors" },
		{ "translations", "adm-WebUITranslations" },
		{ "advancedParameters", "adm-WebUIAdvancedParameters" },
		{ "columns", "adm-WebUIBrowsingColumns" },
		{ "navigation", "adm-WebUIBrowsingNavigation" },
		{ "browsingFilter", "adm-WebUIBrowsingFilterOptions" },
		{ "homePageHeader", "adm-WebUIHomepageHeader" },
		{ "homePageContent", "adm-WebUIHomepageContent" },
		{ "homePageCards", "adm-WebUIHomepageCards" },
		{ "homePageCharts", "adm-WebUIHomepageCharts" },
		{ "actions", "adm-WebUIActions" },
		{ "reportsEnabled", "adm-WebUIReportsEnabled" },
		{ "searchEnabled", "adm-WebUISearchEnabled" },
		{ "homePageEnabled", "adm-WebUIHomepageEnabled" },
		{ "useCommonSignInSettings", "adm-WebUISignInUseCommonSettingsEnabled" },
		{ "pageFooter", "adm-WebUIPageFooter" },
		{ "search", "adm-WebUISearchSettings" },
		{ "reports", "adm-WebUIReportsSettings" },
		{ "mouseoverPopups", "adm-WebUIMouseoverPopupSettings" },
		{ "quickSelectAndFilter", "adm-WebUIQuickSelectFilterSettings" },
		{ "theme", "adm-WebUIDesignThemeSettings" },
		{ "webInterfaceSelection", "adm-WebUISignInTargetWebUISelection" },
		{ "signInPasswordSelfService", "adm-WebUIPasswordSelfService" },
		{ "idleSignOut", "adm-WebUIIdleSignOut" },
		{ "description", "description" }
	};

	/// <summary>
	/// The only elements the REST API read exposes; RestApiConfigToJson narrows any request to
	/// these six.
	/// </summary>
	private static readonly HashSet<string> allRestApiElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "bruteForceProtection", "accessControlForUsers", "browsingFilter", "operations", "components", "advancedParameters" };

	/// <summary>
	/// Attributes shared by web interfaces and the common sign-in configuration; both default fetch
	/// lists below start with these 13.
	/// </summary>
	private static readonly string[] commonPropertyNames = new string[13]
	{
		"adm-Enabled", "adm-BuiltinObjectGuid", "adm-WebUISignInAutoLogon", "adm-WebUISignInBruteForceProtection", "adm-WebUISignInUsernameSettings", "adm-WebUISignInPageCustomization", "adm-WebUIAccessControlForWebServers", "adm-WebUIDesignLogo", "adm-WebUIDesignFavicon", "adm-WebUIDesignColors",
		"adm-WebUIHelpSupportLink", "adm-WebUIAdvancedParameters", "adm-WebUITranslations"
	};

	/// <summary>
	/// Default fetch list for a web interface read with no element filter: 13 common names plus
	/// these 28, 41 in all. Concat is lazy, so the sequence is enumerated again on each use;
	/// FetchProperties turns it into an array.
	/// </summary>
	private static readonly IEnumerable<string> allWebInterfacePropertyNames = commonPropertyNames.Concat(new string[28]
	{
		"adm-WebUITypeID", "displayName", "adm-Priority", "adm-WebUIManagementOperations", "adm-WebUIManagementFormsViews", "adm-WebUIPageFooter", "adm-WebUIHomepageEnabled", "adm-WebUISearchEnabled", "adm-WebUIReportsEnabled", "adm-WebUISignInUseCommonSettingsEnabled",
		"adm-WebUIActions", "adm-WebUIBrowsingFilterOptions", "adm-WebUIMouseoverPopupSettings", "adm-WebUIQuickSelectFilterSettings", "adm-WebUIHomepageCharts", "adm-WebUIHomepageContent", "adm-WebUIHomepageCards", "adm-WebUIHomepageHeader", "adm-WebUIBrowsingNavigation", "adm-WebUIBrowsingColumns",
		"adm-WebUIManagementExecutionLog", "adm-WebUIBrowsingUserImages", "adm-WebUIBrowsingAccountPasswordStatus", "adm-WebUIComponents", "adm-WebUIAccessControlForUsers", "adm-WebUISearchSettings", "adm-WebUIReportsSettings", "adm-WebUIDesignThemeSettings"
	});

	/// <summary>
	/// Default fetch list for a common sign-in read: 13 common names plus 2, 15 in all.
	/// </summary>
	private static readonly IEnumerable<string> allCommonSignInPropertyNames = commonPropertyNames.Concat(new string[2] { "adm-WebUISignInTargetWebUISelection", "adm-WebUIPasswordSelfService" });

	public static string WebInterfaceConfigToJson(IAdmObject obj, string paramsJson)
	{
		// Empty or null parameters give default parameters; in that case Elements is empty and the
		// full default attribute list is used.
		WebInterfaceConfigJsonParams webInterfaceConfigJsonParams = (paramsJson.IsNullOrEmpty() ? new WebInterfaceConfigJsonParams() : ConfigObjectJsonParamsBase.FromJson<WebInterfaceConfigJsonParams>(paramsJson));
		// Example: Elements ["logo", "Colors"] becomes ["adm-WebUIDesignLogo",
		// "adm-WebUIDesignColors"], since the map ignores case.
		IEnumerable<string> properties = (webInterfaceConfigJsonParams.Elements.IsNullOrEmpty() ? allWebInterfacePropertyNames : ((IEnumerable<string>)webInterfaceConfigJsonParams.Elements).Select((Func<string, string>)((string element) => elementToPropertyMap[element])));
		// Loads all needed attributes into the object's property cache in one GetInfoEx call
		// before the many getters read them.
		FetchProperties(obj, properties);
		ReadConfigurationContext<WebInterfaceConfigurationDto> context = new ReadConfigurationContext<WebInterfaceConfigurationDto>(obj, webInterfaceConfigJsonParams.Elements, webInterfaceConfigJsonParams.IncludeReferencedObjects, webInterfaceConfigJsonParams.ReturnReferencesToUnavailableObjects);
		// Common elements are read first, then the web-interface-only ones, into the same DTO; the
		// result is serialized for the client's version.
		ReadCommonElements(context);
		ReadWebInterfaceElements(context);
		return JsonSerializationHelper.Serialize(context.Config, obj.ObjectInfo.ClientContext?.ClientVersion);
	}

	/// <summary>
	/// Writes only the elements present in the DTO, each through Put. The single SetInfo afterwards
	/// commits them together, so if any writer throws, SetInfo is not reached.
	/// </summary>
	public static void WebInterfaceConfigFromJson(IAdmObject obj, string dataJson)
	{
		WebInterfaceConfigurationDto config = JsonSerializationHelper.Deserialize<WebInterfaceConfigurationDto>(dataJson, obj.ObjectInfo.ClientContext?.ClientVersion);
		WriteCommonElements(config, obj);
		WriteWebInterfaceElements(config, obj);
		((IADs)obj).SetInfo();
	}

	/// <summary>
	/// Same flow as WebInterfaceConfigToJson, but with the common sign-in DTO, its default
	/// attribute list and its two extra elements.
	/// </summary>
	public static string CommonSignInConfigToJson(IAdmObject obj, string paramsJson)
	{
		WebInterfaceConfigJsonParams webInterfaceConfigJsonParams = (paramsJson.IsNullOrEmpty() ? new WebInterfaceConfigJsonParams() : ConfigObjectJsonParamsBase.FromJson<WebInterfaceConfigJsonParams>(paramsJson));
		IEnumerable<string> properties = (webInterfaceConfigJsonParams.Elements.IsNullOrEmpty() ? allCommonSignInPropertyNames : ((IEnumerable<string>)webInterfaceConfigJsonParams.Elements).Select((Func<string, string>)((string element) => elementToPropertyMap[element])));
		FetchProperties(obj, properties);
		ReadConfigurationContext<CommonSignInConfigurationDto> context = new ReadConfigurationContext<CommonSignInConfigurationDto>(obj, webInterfaceConfigJsonParams.Elements, webInterfaceConfigJsonParams.IncludeReferencedObjects, webInterfaceConfigJsonParams.ReturnReferencesToUnavailableObjects);
		ReadCommonElements(context);
		ReadCommonSignInElements(context);
		return JsonSerializationHelper.Serialize(context.Config, obj.ObjectInfo.ClientContext?.ClientVersion);
	}

	public static void CommonSignInConfigFromJson(IAdmObject obj, string dataJson)
	{
		// Common elements are written first, then the sign-in-specific ones, before the single
		// SetInfo.
		CommonSignInConfigurationDto config = JsonSerializationHelper.Deserialize<CommonSignInConfigurationDto>(dataJson, obj.ObjectInfo.ClientContext?.ClientVersion);
		WriteCommonElements(config, obj);
		WriteCommonSignInElements(config, obj);
		((IADs)obj).SetInfo();
	}

	/// <summary>
	/// REST API read over the web interface DTO. An empty request becomes all six REST elements. A
	/// request with none of them returns null before anything is fetched. Example: ["logo",
	/// "operations"] becomes ["operations"], while ["logo"] alone returns null.
	/// </summary>
	public static string RestApiConfigToJson(IAdmObject obj, string paramsJson)
	{
		WebInterfaceConfigJsonParams webInterfaceConfigJsonParams = (paramsJson.IsNullOrEmpty() ? new WebInterfaceConfigJsonParams() : ConfigObjectJsonParamsBase.FromJson<WebInterfaceConfigJsonParams>(paramsJson));
		if (webInterfaceConfigJsonParams.Elements.IsNullOrEmpty())
		{
			// The narrowed list is written back into the parameters so the context filter below
			// uses the same set; a null filter would make the context read every element.
			webInterfaceConfigJsonParams.Elements = allRestApiElements.ToArray();
		}
		else
		{
			webInterfaceConfigJsonParams.Elements = webInterfaceConfigJsonParams.Elements.Filter((string element) => allRestApiElements.Contains(element)).ToArray();
			if (webInterfaceConfigJsonParams.Elements.IsNullOrEmpty())
			{
				return null;
			}
		}
		// Every name here is in allRestApiElements, and all six are in elementToPropertyMap, so
		// this lookup cannot miss.
		IEnumerable<string> properties = webInterfaceConfigJsonParams.Elements.Select((string element) => elementToPropertyMap[element]);
		FetchProperties(obj, properties);
		ReadConfigurationContext<WebInterfaceConfigurationDto> context = new ReadConfigurationContext<WebInterfaceConfigurationDto>(obj, webInterfaceConfigJsonParams.Elements, webInterfaceConfigJsonParams.IncludeReferencedObjects, webInterfaceConfigJsonParams.ReturnReferencesToUnavailableObjects);
		ReadCommonElements(context);
		ReadWebInterfaceElements(context);
		return JsonSerializationHelper.Serialize(context.Config, obj.ObjectInfo.ClientContext?.ClientVersion);
	}

	public static void RestApiConfigFromJson(IAdmObject obj, string dataJson)
	{
		// Same write path as WebInterfaceConfigFromJson.
		WebInterfaceConfigurationDto config = JsonSerializationHelper.Deserialize<WebInterfaceConfigurationDto>(dataJson, obj.ObjectInfo.ClientContext?.ClientVersion);
		WriteCommonElements(config, obj);
		WriteWebInterfaceElements(config, obj);
		((IADs)obj).SetInfo();
	}

	public static bool GetEnabled(IAdmObject obj)
	{
		// A missing adm-Enabled attribute counts as enabled.
		return obj.GetAttributeValue("adm-Enabled", defaultValue: true);
	}

	public static void SetEnabled(IAdmObject obj, bool value)
	{
		((IADs)obj).Put("adm-Enabled", value);
	}

	public static AutoLogonSettings GetSignInAutoLogon(IAdmObject obj)
	{
		// Auto-logon and SAML settings live in two attributes. The SAML part is read separately
		// and attached to the result, and each falls back to a new instance when its attribute is
		// empty.
		AutoLogonSettings autoLogonSettings = DeserializeValue(obj, "adm-WebUISignInAutoLogon", () => new AutoLogonSettings(), null);
		autoLogonSettings.SamlSettings = DeserializeValue(obj, "adm-WebUISignInSamlSettings", () => new SignInSamlSettings(), null);
		return autoLogonSettings;
	}

	public static void SetSignInAutoLogon(IAdmObject obj, AutoLogonSettings value)
	{
		SerializeValue(obj, "adm-WebUISignInAutoLogon", value);
		// When CopySamlSettingsFrom is set, that string is stored as is in the SAML attribute
		// instead of the serialized SamlSettings. value must not be null, because its properties
		// are read.
		if (!string.IsNullOrEmpty(value.CopySamlSettingsFrom))
		{
			((IADs)obj).Put("adm-WebUISignInSamlSettings", value.CopySamlSettingsFrom);
			return;
		}
		SerializeValue(obj, "adm-WebUISignInSamlSettings", value.SamlSettings);
	}

	public static BruteForceProtectionSettings GetBruteForceProtection(IAdmObject obj)
	{
		// An empty attribute gives fresh default settings instead of null, so the write path can
		// call FromDto on the result without a null check; the same holds for the other getters
		// built on DeserializeValue.
		return DeserializeValue(obj, "adm-WebUISignInBruteForceProtection", () => new BruteForceProtectionSettings(), null);
	}

	public static void SetBruteForceProtection(IAdmObject obj, BruteForceProtectionSettings value)
	{
		SerializeValue(obj, "adm-WebUISignInBruteForceProtection", value);
	}

	public static SignInUsernameSettings GetSignInUsernameSettings(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUISignInUsernameSettings", () => new SignInUsernameSettings(), null);
	}

	public static void SetSignInUsernameSettings(IAdmObject obj, SignInUsernameSettings value)
	{
		SerializeValue(obj, "adm-WebUISignInUsernameSettings", value);
	}

	public static SignInPageCustomization GetSignInPageCustomization(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUISignInPageCustomization", () => new SignInPageCustomization(), null);
	}

	public static void SetSignInPageCustomization(IAdmObject obj, SignInPageCustomization value)
	{
		SerializeValue(obj, "adm-WebUISignInPageCustomization", value);
	}

	public static AccessControlSettings GetAccessControlForWebServers(IAdmObject obj, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
	{
		// The dictionary, when not null, receives the objects this access control setting refers
		// to.
		return GetAccessControlSettings(obj, webServersAccessControl: true, referencedObjects);
	}

	public static void SetAccessControlForWebServers(IAdmObject obj, AccessControlSettings value)
	{
		SetAccessControlSettings(obj, value, webServers: true);
	}

	public static AccessControlSettings GetAccessControlForUsers(IAdmObject obj, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
	{
		return GetAccessControlSettings(obj, webServersAccessControl: false, referencedObjects);
	}

	public static void SetAccessControlForUsers(IAdmObject obj, AccessControlSettings value)
	{
		SetAccessControlSettings(obj, value, webServers: false);
	}

	public static PageFooterSettings GetPageFooter(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUIPageFooter", () => new PageFooterSettings(), null);
	}

	public static void SetPageFooter(IAdmObject obj, PageFooterSettings value)
	{
		SerializeValue(obj, "adm-WebUIPageFooter", value);
	}

	public static PasswordSelfServiceSettings GetPasswordSelfServiceSettings(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUIPasswordSelfService", () => new PasswordSelfServiceSettings(), null);
	}

	public static void SetPasswordSelfServiceSettings(IAdmObject obj, PasswordSelfServiceSettings value)
	{
		SerializeValue(obj, "adm-WebUIPasswordSelfService", value);
	}

	public static LogoSettings GetLogo(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUIDesignLogo", () => new LogoSettings(), null);
	}

	public static void SetLogo(IAdmObject obj, LogoSettings value)
	{
		SerializeValue(obj, "adm-WebUIDesignLogo", value);
	}

	public static FaviconSettings GetFavicon(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUIDesignFavicon", () => new FaviconSettings(), null);
	}

	public static void SetFavicon(IAdmObject obj, FaviconSettings value)
	{
		SerializeValue(obj, "adm-WebUIDesignFavicon", value);
	}

	public static ColorsSettings GetColors(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUIDesignColors", () => new ColorsSettings(), null);
	}

	public static void SetColors(IAdmObject obj, ColorsSettings value)
	{
		SerializeValue(obj, "adm-WebUIDesignColors", value);
	}

	public static HelpSupportLinkSettings GetHelpAndSupportLinks(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUIHelpSupportLink", () => new HelpSupportLinkSettings(), null);
	}

	public static void SetHelpAndSupportLinks(IAdmObject obj, HelpSupportLinkSettings value)
	{
		SerializeValue(obj, "adm-WebUIHelpSupportLink", value);
	}

	public static AdvancedParameters GetAdvancedParameters(IAdmObject obj)
	{
		return DeserializeValue(obj, "adm-WebUIAdvancedParameters", () => new AdvancedParameters(), null);
	}

	public static void SetAdvancedParameters(IAdmObject obj, AdvancedParameters value)
	{
		SerializeValue(obj, "adm-WebUIAdvancedParameters", value);
	}

	/// <summary>
	/// Each block runs only when its element is requested, and each getter reads from the property
	/// cache filled by FetchProperties. The ?. before ToDto leaves an element null if a getter
	/// returns null.
	/// </summary>
	private static void ReadCommonElements<T>(ReadConfigurationContext<T> context) where T : WebInterfaceConfigurationDtoBase, new()
	{
		if (context.IsElementRequested("name"))
		{
			context.Config.Name = context.Object.GetAttributeValue("name", string.Empty);
			if (string.IsNullOrEmpty(context.Config.Name))
			{
				// An empty name attribute falls back to the value of the leaf of the object's DN.
				context.Config.Name = context.Object.ObjectInfo.DN.Leaf.Value;
			}
		}
		if (context.IsElementRequested("description"))
		{
			context.Config.Description = context.Object.GetAttributeValue("description", string.Empty);
		}
		if (context.IsElementRequested("enabled"))
		{
			context.Config.Enabled = context.Object.GetAttributeValue("adm-Enabled", defaultValue: true);
		}
		if (context.IsElementRequested("initialBuiltInId"))
		{
			context.Config.InitialBuiltInId = context.Object.GetGuidAttributeValue("adm-BuiltinObjectGuid");
		}
		if (context.IsElementRequested("autoLogon"))
		{
			context.Config.AutoLogon = GetSignInAutoLogon(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("bruteForceProtection"))
		{
			context.Config.BruteForceProtection = GetBruteForceProtection(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("signInUsernameSettings"))
		{
			context.Config.SignInUsernameSettings = GetSignInUsernameSettings(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("signInPageCustomization"))
		{
			context.Config.SignInPageCustomization = GetSignInPageCustomization(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("accessControlForWebServers"))
		{
			// Web server access control uses the server-specific DTO conversion and the options
			// that control references to unavailable objects.
			context.Config.AccessControlForWebServers = GetAccessControlForWebServers(context.Object, context.ReferencedObjects)?.ToDtoForServers(context.ConvertToDtoOptions);
		}
		if (context.IsElementRequested("logo"))
		{
			context.Config.Logo = GetLogo(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("favicon"))
		{
			context.Config.Favicon = GetFavicon(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("colors"))
		{
			context.Config.Colors = GetColors(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("helpAndSupportLinks"))
		{
			context.Config.HelpAndSupportLinks = GetHelpAndSupportLinks(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("advancedParameters"))
		{
			context.Config.AdvancedParameters = GetAdvancedParameters(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("translations"))
		{
			// GetTranslations returns an empty array, not null, when the attribute has no values.
			context.Config.Translations = Translation.ToDto(GetTranslations(context.Object));
		}
	}

	private static void ReadWebInterfaceElements(ReadConfigurationContext<WebInterfaceConfigurationDto> context)
	{
		// The custom command map is built lazily, at most once per read, and shared by operations
		// and actions, because both conversions need command info keyed by id.
		Dictionary<Guid, AdmCustomCommandInfo> customCommands = null;
		if (context.IsElementRequested("id"))
		{
			// Read as a Guid from the stored type id attribute.
			context.Config.Id = context.Object.GetGuidAttributeValue("adm-WebUITypeID");
		}
		if (context.IsElementRequested("displayName"))
		{
			context.Config.DisplayName = WebInterfaceConfigHelper.GetDisplayName(context.Object);
		}
		if (context.IsElementRequested("priority"))
		{
			context.Config.Priority = WebInterfaceConfigHelper.GetPriority(context.Object);
		}
		if (context.IsElementRequested("operations"))
		{
			if (customCommands == null)
			{
				customCommands = BuildCustomCommandsInfo();
			}
			// Referenced objects found in the operations settings go into the context dictionary
			// when one was requested.
			context.Config.Operations = WebInterfaceConfigHelper.GetOperations(context.Object, context.ReferencedObjects)?.ToDto(customCommands, context.ConvertToDtoOptions);
		}
		if (context.IsElementRequested("formsAndViews"))
		{
			context.Config.FormsAndViews = WebInterfaceConfigHelper.GetFormsAndViews(context.Object, context.ReferencedObjects)?.ToDto(context.ConvertToDtoOptions);
		}
		if (context.IsElementRequested("pageFooter"))
		{
			context.Config.PageFooter = GetPageFooter(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("homePageEnabled"))
		{
			// The flags are read as nullable booleans and copied as they are.
			context.Config.HomePageEnabled = context.Object.GetAttributeValue<bool?>("adm-WebUIHomepageEnabled");
		}
		if (context.IsElementRequested("searchEnabled"))
		{
			context.Config.SearchEnabled = context.Object.GetAttributeValue<bool?>("adm-WebUISearchEnabled");
		}
		if (context.IsElementRequested("reportsEnabled"))
		{
			context.Config.ReportsEnabled = context.Object.GetAttributeValue<bool?>("adm-WebUIReportsEnabled");
		}
		if (context.IsElementRequested("useCommonSignInSettings"))
		{
			context.Config.UseCommonSignInSettings = context.Object.GetAttributeValue<bool?>("adm-WebUISignInUseCommonSettingsEnabled");
		}
		if (context.IsElementRequested("actions"))
		{
			if (customCommands == null)
			{
				customCommands = BuildCustomCommandsInfo();
			}
			context.Config.Actions = WebInterfaceConfigHelper.GetActions(context.Object, context.ReferencedObjects)?.ToDto(customCommands, context.ConvertToDtoOptions);
		}
		if (context.IsElementRequested("homePageHeader"))
		{
			context.Config.HomePageHeader = WebInterfaceConfigHelper.GetHomePageHeader(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("homePageCharts"))
		{
			context.Config.HomePageCharts = WebInterfaceConfigHelper.GetHomePageCharts(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("homePageContent"))
		{
			context.Config.HomePageContent = WebInterfaceConfigHelper.GetHomePageContent(context.Object, context.ReferencedObjects)?.ToDto();
		}
		if (context.IsElementRequested("homePageCards"))
		{
			context.Config.HomePageCards = WebInterfaceConfigHelper.GetHomePageCards(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("browsingFilter"))
		{
			context.Config.BrowsingFilter = WebInterfaceConfigHelper.GetBrowsingFilter(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("mouseoverPopups"))
		{
			context.Config.MouseoverPopups = WebInterfaceConfigHelper.GetMouseoverPopups(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("quickSelectAndFilter"))
		{
			context.Config.QuickSelectAndFilter = WebInterfaceConfigHelper.GetQuickSelectAndFilter(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("navigation"))
		{
			context.Config.Navigation = WebInterfaceConfigHelper.GetNavigation(context.Object, context.ReferencedObjects)?.ToDto(context.ConvertToDtoOptions);
		}
		if (context.IsElementRequested("columns"))
		{
			context.Config.Columns = WebInterfaceConfigHelper.GetColumns(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("executionLog"))
		{
			context.Config.ExecutionLog = WebInterfaceConfigHelper.GetExecutionLog(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("userImages"))
		{
			context.Config.UserImages = WebInterfaceConfigHelper.GetUserImages(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("accountAndPasswordStatuses"))
		{
			context.Config.AccountAndPasswordStatuses = WebInterfaceConfigHelper.GetAccountAndPasswordStatuses(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("components"))
		{
			context.Config.Components = WebInterfaceConfigHelper.GetComponents(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("accessControlForUsers"))
		{
			context.Config.AccessControlForUsers = GetAccessControlForUsers(context.Object, context.ReferencedObjects)?.ToDto(context.ConvertToDtoOptions);
		}
		if (context.IsElementRequested("reports"))
		{
			context.Config.Reports = WebInterfaceConfigHelper.GetReports(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("search"))
		{
			context.Config.Search = WebInterfaceConfigHelper.GetSearch(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("theme"))
		{
			context.Config.Theme = WebInterfaceConfigHelper.GetDesignThemeSettings(context.Object)?.ToDto();
		}
		if (context.IsElementRequested("idleSignOut"))
		{
			context.Config.IdleSignOut = WebInterfaceConfigHelper.GetIdleSignOut(context.Object)?.ToDto();
		}
	}

	/// <summary>
	/// Fills the two elements that only the common sign-in configuration has, after
	/// ReadCommonElements has filled the shared ones.
	/// </summary>
	private static void ReadCommonSignInElements(ReadConfigurationContext<CommonSignInConfigurationDto> context)
	{
		if (context.IsElementRequested("webInterfaceSelection"))
		{
			context.Config.WebInterfaceSelection = CommonSignInConfigHelper.GetWebInterfaceSelection(context.Object, context.ReferencedObjects)?.ToDto();
		}
		if (context.IsElementRequested("signInPasswordSelfService"))
		{
			context.Config.SignInPasswordSelfService = CommonSignInConfigHelper.GetSignInPasswordSelfService(context.Object)?.ToDto();
		}
	}

	/// <summary>
	/// Applies the shared elements. Each structured setting is read-modify-write: the stored value
	/// is read through obj.AsNonPipelined(), the DTO is applied with FromDto, and the result is Put
	/// back. A null DTO element means leave the attribute as it is.
	/// </summary>
	private static void WriteCommonElements(WebInterfaceConfigurationDtoBase config, IAdmObject obj)
	{
		if (!config.Name.IsNullOrEmpty())
		{
			((IADs)obj).Put("name", config.Name);
		}
		if (!config.Description.IsNullOrEmpty())
		{
			((IADs)obj).Put("description", config.Description);
		}
		if (config.Enabled.HasValue)
		{
			SetEnabled(obj, config.Enabled.Value);
		}
		if (config.InitialBuiltInId.HasValue)
		{
			// The Guid is formatted with "D" and SetInitialBuiltInId parses it back and stores its
			// bytes.
			SetInitialBuiltInId(obj, config.InitialBuiltInId.Value.ToString("D"));
		}
		// Description is handled twice. The Put above runs only for non-empty text, while
		// SetDescription also takes an empty string and then clears the attribute. Example: ""
		// clears the description, and null leaves it untouched.
		if (config.Description != null)
		{
			SetDescription(obj, config.Description);
		}
		if (config.AutoLogon != null)
		{
			AutoLogonSettings signInAutoLogon = GetSignInAutoLogon(obj.AsNonPipelined());
			signInAutoLogon.FromDto(config.AutoLogon);
			// SetSignInAutoLogon also writes the SAML attribute, either serialized or copied from
			// CopySamlSettingsFrom.
			SetSignInAutoLogon(obj, signInAutoLogon);
		}
		if (config.BruteForceProtection != null)
		{
			BruteForceProtectionSettings bruteForceProtection = GetBruteForceProtection(obj.AsNonPipelined());
			bruteForceProtection.FromDto(config.BruteForceProtection);
			SetBruteForceProtection(obj, bruteForceProtection);
		}
		if (config.SignInUsernameSettings != null)
		{
			SignInUsernameSettings signInUsernameSettings = GetSignInUsernameSettings(obj.AsNonPipelined());
			signInUsernameSettings.FromDto(config.SignInUsernameSettings);
			SetSignInUsernameSettings(obj, signInUsernameSettings);
		}
		if (config.SignInPageCustomization != null)
		{
			SignInPageCustomization signInPageCustomization = GetSignInPageCustomization(obj.AsNonPipelined());
			signInPageCustomization.FromDto(config.SignInPageCustomization);
			SetSignInPageCustomization(obj, signInPageCustomization);
		}
		if (config.AccessControlForWebServers != null)
		{
			// Passing null for referencedObjects means no references are collected on the write
			// path.
			AccessControlSettings accessControlForWebServers = GetAccessControlForWebServers(obj.AsNonPipelined(), null);
			accessControlForWebServers.FromDto(config.AccessControlForWebServers);
			SetAccessControlForWebServers(obj, accessControlForWebServers);
		}
		if (config.Logo != null)
		{
			LogoSettings logo = GetLogo(obj.AsNonPipelined());
			logo.FromDto(config.Logo);
			SetLogo(obj, logo);
		}
		if (config.Favicon != null)
		{
			FaviconSettings favicon = GetFavicon(obj.AsNonPipelined());
			favicon.FromDto(config.Favicon);
			SetFavicon(obj, favicon);
		}
		if (config.Colors != null)
		{
			ColorsSettings colors = GetColors(obj.AsNonPipelined());
			colors.FromDto(config.Colors);
			SetColors(obj, colors);
		}
		if (config.HelpAndSupportLinks != null)
		{
			HelpSupportLinkSettings helpAndSupportLinks = GetHelpAndSupportLinks(obj.AsNonPipelined());
			helpAndSupportLinks.FromDto(config.HelpAndSupportLinks);
			SetHelpAndSupportLinks(obj, helpAndSupportLinks);
		}
		if (config.AdvancedParameters != null)
		{
			AdvancedParameters advancedParameters = GetAdvancedParameters(obj.AsNonPipelined());
			advancedParameters.FromDto(config.AdvancedParameters);
			SetAdvancedParameters(obj, advancedParameters);
		}
		if (config.Translations != null)
		{
			// Existing translations are merged with the DTO by Translation.FromDto;
			// SetTranslations then validates the merged array before storing it.
			Translation[] translations = GetTranslations(obj);
			SetTranslations(obj, Translation.FromDto(config.Translations, translations));
		}
	}

	/// <summary>
	/// Applies the web-interface-only elements in the same read-modify-write way as
	/// WriteCommonElements, building the custom command map once if operations or actions are
	/// present.
	/// </summary>
	private static void WriteWebInterfaceElements(WebInterfaceConfigurationDto config, IAdmObject obj)
	{
		Dictionary<Guid, AdmCustomCommandInfo> customCommands = null;
		// The id is written only while the object's ObjectGuid is Guid.Empty; after that, an id in
		// the DTO is ignored. The same bytes go into both the type id and the object id
		// attributes.
		if (config.Id.HasValue && obj.ObjectInfo.ObjectGuid == Guid.Empty)
		{
			byte[] value = config.Id.Value.ToByteArray();
			((IADs)obj).Put("adm-WebUITypeID", value);
			((IADs)obj).Put("adm-ObjectID", value);
		}
		if (config.DisplayName != null)
		{
			WebInterfaceConfigHelper.SetDisplayName(obj, config.DisplayName);
		}
		if (config.Priority.HasValue)
		{
			WebInterfaceConfigHelper.SetPriority(obj, config.Priority.Value);
		}
		if (config.Operations != null)
		{
			if (customCommands == null)
			{
				customCommands = BuildCustomCommandsInfo();
			}
			// The current operations are read without a reference dictionary, merged with the DTO
			// using the custom command map, and written back.
			OperationsSettings operations = WebInterfaceConfigHelper.GetOperations(obj.AsNonPipelined(), null);
			operations.FromDto(config.Operations, customCommands);
			WebInterfaceConfigHelper.SetOperations(obj, operations);
		}
		if (config.FormsAndViews != null)
		{
			FormsAndViewsSettings formsAndViews = WebInterfaceConfigHelper.GetFormsAndViews(obj.AsNonPipelined(), null);
			formsAndViews.FromDto(config.FormsAndViews);
			WebInterfaceConfigHelper.SetFormsAndViews(obj, formsAndViews);
		}
		if (config.PageFooter != null)
		{
			PageFooterSettings pageFooter = GetPageFooter(obj.AsNonPipelined());
			pageFooter.FromDto(config.PageFooter);
			SetPageFooter(obj, pageFooter);
		}
		// Plain flags are Put directly, and only when the DTO carries a value.
		if (config.HomePageEnabled.HasValue)
		{
			((IADs)obj).Put("adm-WebUIHomepageEnabled", config.HomePageEnabled.Value);
		}
		if (config.SearchEnabled.HasValue)
		{
			((IADs)obj).Put("adm-WebUISearchEnabled", config.SearchEnabled.Value);
		}
		if (config.ReportsEnabled.HasValue)
		{
			((IADs)obj).Put("adm-WebUIReportsEnabled", config.ReportsEnabled.Value);
		}
		if (config.UseCommonSignInSettings.HasValue)
		{
			((IADs)obj).Put("adm-WebUISignInUseCommonSettingsEnabled", config.UseCommonSignInSettings.Value);
		}
		if (config.Actions != null)
		{
			if (customCommands == null)
			{
				customCommands = BuildCustomCommandsInfo();
			}
			ActionsSettings actions = WebInterfaceConfigHelper.GetActions(obj.AsNonPipelined(), null);
			actions.FromDto(config.Actions, customCommands);
			WebInterfaceConfigHelper.SetActions(obj, actions);
		}
		if (config.HomePageHeader != null)
		{
			HomePageHeaderSettings homePageHeader = WebInterfaceConfigHelper.GetHomePageHeader(obj.AsNonPipelined());
			homePageHeader.FromDto(config.HomePageHeader);
			WebInterfaceConfigHelper.SetHomePageHeader(obj, homePageHeader);
		}
		if (config.HomePageCharts != null)
		{
			HomePageChartsSettings homePageCharts = WebInterfaceConfigHelper.GetHomePageCharts(obj.AsNonPipelined());
			homePageCharts.FromDto(config.HomePageCharts);
			WebInterfaceConfigHelper.SetHomePageCharts(obj, homePageCharts);
		}
		if (config.HomePageContent != null)
		{
			HomePageContentSettings homePageContent = WebInterfaceConfigHelper.GetHomePageContent(obj.AsNonPipelined(), null);
			homePageContent.FromDto(config.HomePageContent);
			WebInterfaceConfigHelper.SetHomePageContent(obj, homePageContent);
		}
		if (config.HomePageCards != null)
		{
			HomePageCardsSettings homePageCards = WebInterfaceConfigHelper.GetHomePageCards(obj.AsNonPipelined());
			homePageCards.FromDto(config.HomePageCards);
			WebInterfaceConfigHelper.SetHomePageCards(obj, homePageCards);
		}
		if (config.BrowsingFilter != null)
		{
			BrowsingFilterSettings browsingFilter = WebInterfaceConfigHelper.GetBrowsingFilter(obj.AsNonPipelined());
			browsingFilter.FromDto(config.BrowsingFilter);
			WebInterfaceConfigHelper.SetBrowsingFilter(obj, browsingFilter);
		}
		if (config.MouseoverPopups != null)
		{
			MouseoverPopupSettings mouseoverPopups = WebInterfaceConfigHelper.GetMouseoverPopups(obj.AsNonPipelined());
			mouseoverPopups.FromDto(config.MouseoverPopups);
			WebInterfaceConfigHelper.SetMouseoverPopups(obj, mouseoverPopups);
		}
		if (config.QuickSelectAndFilter != null)
		{
			QuickSelectFilterSettings quickSelectAndFilter = WebInterfaceConfigHelper.GetQuickSelectAndFilter(obj.AsNonPipelined());
			quickSelectAndFilter.FromDto(config.QuickSelectAndFilter);
			WebInterfaceConfigHelper.SetQuickSelectAndFilter(obj, quickSelectAndFilter);
		}
		if (config.Navigation != null)
		{
			NavigationSettings navigation = WebInterfaceConfigHelper.GetNavigation(obj.AsNonPipelined(), null);
			navigation.FromDto(config.Navigation);
			WebInterfaceConfigHelper.SetNavigation(obj, navigation);
		}
		if (config.Columns != null)
		{
			BrowsingColumnsSettings columns = WebInterfaceConfigHelper.GetColumns(obj.AsNonPipelined());
			columns.FromDto(config.Columns);
			WebInterfaceConfigHelper.SetColumns(obj, columns);
		}
		if (config.ExecutionLog != null)
		{
			ExecutionLogSettings executionLog = WebInterfaceConfigHelper.GetExecutionLog(obj.AsNonPipelined());
			executionLog.FromDto(config.ExecutionLog);
			WebInterfaceConfigHelper.SetExecutionLog(obj, executionLog);
		}
		if (config.UserImages != null)
		{
			UserImagesSettings userImages = WebInterfaceConfigHelper.GetUserImages(obj.AsNonPipelined());
			userImages.FromDto(config.UserImages);
			WebInterfaceConfigHelper.SetUserImages(obj, userImages);
		}
		if (config.AccountAndPasswordStatuses != null)
		{
			AccountAndPasswordStatusesSettings accountAndPasswordStatuses = WebInterfaceConfigHelper.GetAccountAndPasswordStatuses(obj.AsNonPipelined());
			accountAndPasswordStatuses.FromDto(config.AccountAndPasswordStatuses);
			WebInterfaceConfigHelper.SetAccountAndPasswordStatuses(obj, accountAndPasswordStatuses);
		}
		if (config.Components != null)
		{
			ComponentsSettings components = WebInterfaceConfigHelper.GetComponents(obj.AsNonPipelined());
			components.FromDto(config.Components);
			WebInterfaceConfigHelper.SetComponents(obj, components);
		}
		if (config.AccessControlForUsers != null)
		{
			AccessControlSettings accessControlForUsers = GetAccessControlForUsers(obj.AsNonPipelined(), null);
			accessControlForUsers.FromDto(config.AccessControlForUsers);
			SetAccessControlForUsers(obj, accessControlForUsers);
		}
		if (config.Reports != null)
		{
			ReportsSettings reports = WebInterfaceConfigHelper.GetReports(obj.AsNonPipelined());
			reports.FromDto(config.Reports);
			WebInterfaceConfigHelper.SetReports(obj, reports);
		}
		if (config.Search != null)
		{
			SearchSettings search = WebInterfaceConfigHelper.GetSearch(obj.AsNonPipelined());
			search.FromDto(config.Search);
			WebInterfaceConfigHelper.SetSearch(obj, search);
		}
		if (config.Theme != null)
		{
			ThemeSettings designThemeSettings = WebInterfaceConfigHelper.GetDesignThemeSettings(obj.AsNonPipelined());
			designThemeSettings.FromDto(config.Theme);
			WebInterfaceConfigHelper.SetDesignThemeSettings(obj, designThemeSettings);
		}
		if (config.IdleSignOut != null)
		{
			IdleSignOutSettings idleSignOut = WebInterfaceConfigHelper.GetIdleSignOut(obj.AsNonPipelined());
			idleSignOut.FromDto(config.IdleSignOut);
			WebInterfaceConfigHelper.SetIdleSignOut(obj, idleSignOut);
		}
	}

	/// <summary>
	/// Applies the two sign-in-specific elements through CommonSignInConfigHelper, reading the
	/// stored value, merging the DTO and writing it back.
	/// </summary>
	private static void WriteCommonSignInElements(CommonSignInConfigurationDto config, IAdmObject obj)
	{
		if (config.WebInterfaceSelection != null)
		{
			WebInterfaceSelectionSettings webInterfaceSelection = CommonSignInConfigHelper.GetWebInterfaceSelection(obj.AsNonPipelined(), null);
			webInterfaceSelection.FromDto(config.WebInterfaceSelection);
			CommonSignInConfigHelper.SetWebInterfaceSelection(obj, webInterfaceSelection);
		}
		if (config.SignInPasswordSelfService != null)
		{
			PasswordSelfServiceSettings signInPasswordSelfService = CommonSignInConfigHelper.GetSignInPasswordSelfService(obj.AsNonPipelined());
			signInPasswordSelfService.FromDto(config.SignInPasswordSelfService);
			CommonSignInConfigHelper.SetSignInPasswordSelfService(obj, signInPasswordSelfService);
		}
	}

	/// <summary>
	/// The flag picks the attribute. For users, the default instance is the
	/// AccessControlForUsersSettings subtype, so an empty attribute still gives the user-specific
	/// type.
	/// </summary>
	private static AccessControlSettings GetAccessControlSettings(IAdmObject obj, bool webServersAccessControl, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
	{
		if (webServersAccessControl)
		{
			return DeserializeValue(obj, "adm-WebUIAccessControlForWebServers", () => new AccessControlSettings(), referencedObjects);
		}
		return DeserializeValue(obj, "adm-WebUIAccessControlForUsers", () => new AccessControlForUsersSettings(), referencedObjects);
	}

	private static void SetAccessControlSettings(IAdmObject obj, AccessControlSettings value, bool webServers)
	{
		// Must use the same attribute choice as GetAccessControlSettings, or a read-modify-write
		// would move data between the two attributes.
		string propertyName = (webServers ? "adm-WebUIAccessControlForWebServers" : "adm-WebUIAccessControlForUsers");
		SerializeValue(obj, propertyName, value);
	}

	/// <summary>
	/// Builds a map from command id to command info for the operations and actions conversions. A
	/// DirectoryComException whose code matches the Win32 code 8240 gives an empty map so the read
	/// or write can go on; any other error is rethrown.
	/// </summary>
	private static Dictionary<Guid, AdmCustomCommandInfo> BuildCustomCommandsInfo()
	{
		IAdmCustomCommandInfo[] commandsInfo;
		try
		{
			commandsInfo = CustomCommandQueries.GetCommandsInfo(false, (string)null);
		}
		catch (DirectoryComException ex)
		{
			if (ex.ErrorCode != ComHresult.FromWin32(8240))
			{
				throw;
			}
			return new Dictionary<Guid, AdmCustomCommandInfo>();
		}
		// A null result from the query gives an empty map.
		Dictionary<Guid, AdmCustomCommandInfo> commandsInfoById = new Dictionary<Guid, AdmCustomCommandInfo>((commandsInfo != null) ? commandsInfo.Length : 0);
		foreach (IAdmCustomCommandInfo admCustomCommandInfo in commandsInfo ?? Array.Empty<IAdmCustomCommandInfo>())
		{
			// The id is turned into a Guid key, and a repeated id overwrites the earlier entry, so
			// the last one wins.
			commandsInfoById[new Guid(admCustomCommandInfo.Id)] = (AdmCustomCommandInfo)admCustomCommandInfo;
		}
		return commandsInfoById;
	}

	/// <summary>
	/// An empty or missing attribute returns the default from defaultValueCreator, and no
	/// AfterDeserialization runs, so no references are collected for it. Otherwise the XML is
	/// deserialized and the post-processing hook runs before the value is returned.
	/// </summary>
	public static T DeserializeValue<T>(IAdmObject obj, string propertyName, Func<T> defaultValueCreator, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects = null)
	{
		string attributeValue = obj.GetAttributeValue<string>(propertyName);
		if (string.IsNullOrEmpty(attributeValue))
		{
			return defaultValueCreator();
		}
		T val = XmlSerializationHelper.DeserializeObjectByXmlSerializer<T>(attributeValue);
		AfterDeserialization(obj, attributeValue, val, referencedObjects);
		return val;
	}

	/// <summary>
	/// A null value clears the attribute with Put(null). Otherwise BeforeSerialization runs first,
	/// so type names inside the settings are already ids when the XML is produced.
	/// </summary>
	public static void SerializeValue(IAdmObject obj, string propertyName, object value)
	{
		if (value == null)
		{
			((IADs)obj).Put(propertyName, (object)null);
			return;
		}
		BeforeSerialization(value);
		string serializedValue = XmlSerializationHelper.SerializeObjectByXmlSerializer(value, false, false);
		((IADs)obj).Put(propertyName, serializedValue);
	}

	/// <summary>
	/// Only ConfigurationSettingsContainer values get post-processing. The container registers its
	/// references through the context, they are resolved in one batch, and only then are they
	/// copied into the dictionary, when the caller supplied one.
	/// </summary>
	private static void AfterDeserialization(IAdmObject obj, string serializedValue, object deserializedObject, Dictionary<DirectoryObjectKey, ReferencedObjectInfoDto> referencedObjects)
	{
		if (deserializedObject is ConfigurationSettingsContainer configurationSettingsContainer)
		{
			AfterDeserializationContext afterDeserializationContext = new AfterDeserializationContext(serializedValue, obj.ObjectInfo.ClientContext);
			configurationSettingsContainer.AfterDeserialization(afterDeserializationContext);
			afterDeserializationContext.ResolveAdmObjectReferences();
			if (referencedObjects != null)
			{
				afterDeserializationContext.AddReferencedObjectsTo(referencedObjects);
			}
		}
	}

	/// <summary>
	/// Display name order for a web interface: the stored display name; then a fixed localized name
	/// for each of the three built-in type ids; then the value of the DN leaf. The common sign-in
	/// configuration always gets its fixed name, and any other object gets its DN leaf.
	/// </summary>
	public static string BuildDisplayName(IAdmObject obj)
	{
		if (obj is IAdmWebInterfaceConfiguration)
		{
			string displayName = WebInterfaceConfigHelper.GetDisplayName(obj);
			if (!string.IsNullOrEmpty(displayName))
			{
				return displayName;
			}
			Guid? guidAttributeValue = obj.GetGuidAttributeValue("adm-WebUITypeID");
			Guid? guid = guidAttributeValue;
			Guid adminConfigurationId = WebInterfaceConstants.AdminConfigurationId;
			// The same pattern repeats for each built-in id; a missing type id never matches,
			// because HasValue is checked first.
			if (guid.HasValue && guid.GetValueOrDefault() == adminConfigurationId)
			{
				return BuiltinConfigStrings.WebUIDisplayNameAdministrator;
			}
			guid = guidAttributeValue;
			adminConfigurationId = WebInterfaceConstants.HelpDeskConfigurationId;
			if (guid.HasValue && guid.GetValueOrDefault() == adminConfigurationId)
			{
				return BuiltinConfigStrings.WebUIDisplayNameHelpDesk;
			}
			guid = guidAttributeValue;
			adminConfigurationId = WebInterfaceConstants.SelfServiceConfigurationId;
			if (guid.HasValue && guid.GetValueOrDefault() == adminConfigurationId)
			{
				return BuiltinConfigStrings.WebUIDisplayNameSelfService;
			}
			return obj.ObjectInfo.DN.Leaf.Value;
		}
		if (obj is IAdmCommonSignInConfiguration)
		{
			return BuiltinConfigStrings.WebUIDisplayNameCommonSignIn;
		}
		return obj.ObjectInfo.DN.Leaf.Value;
	}

	public static void SetInitialBuiltInId(IAdmObject obj, string value)
	{
		((IADs)obj).Put("adm-BuiltinObjectGuid", (!string.IsNullOrEmpty(value)) ? new Guid(value).ToByteArray() : null);
	}

	public static void SetDescription(IAdmObject obj, string value)
	{
		((IADs)obj).Put("description", (!string.IsNullOrEmpty(value)) ? value : null);
	}

	public static Translation[] GetTranslations(IAdmObject obj)
	{
		// The attribute is multi-valued; each value is one XML-serialized Translation, and no
		// values gives an empty array.
		string[] attributeValues = obj.GetAttributeValues<string>("adm-WebUITranslations");
		if (attributeValues == null)
		{
			return Array.Empty<Translation>();
		}
		List<Translation> list = new List<Translation>(attributeValues.Length);
		foreach (string serializedValue in attributeValues)
		{
			Translation item = XmlSerializationHelper.DeserializeObjectByXmlSerializer<Translation>(serializedValue);
			list.Add(item);
		}
		return list.ToArray();
	}

	/// <summary>
	/// Validates and stores translations, one XML value per translation. Null entries are skipped.
	/// Each language must be non-empty and unique, ignoring case, and resource item keys must be
	/// non-empty and unique within their language. Any violation throws before the Put, so the
	/// attribute is left unchanged. A null or empty array clears the attribute.
	/// </summary>
	public static void SetTranslations(IAdmObject obj, Translation[] translations)
	{
		if (translations == null || translations.Length == 0)
		{
			((IADs)obj).Put("adm-WebUITranslations", null);
			return;
		}
		HashSet<string> hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		List<string> list = new List<string>(translations.Length);
		foreach (Translation translation in translations)
		{
			if (translation == null)
			{
				continue;
			}
			if (string.IsNullOrEmpty(translation.Language))
			{
				throw new DirectoryComException(ManagementStrings.ErrorNoLanguageForTranslation, AdsBadParameter);
			}
			// Example: "en" followed by "EN" counts as a duplicate and throws, because the set
			// ignores case.
			if (hashSet.Contains(translation.Language))
			{
				throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorMultipleTranslationsForLangTemplate, translation.Language), AdsBadParameter);
			}
			hashSet.Add(translation.Language);
			if (translation.ResourceItems != null)
			{
				// Null resource items are removed in place first, so they pass the key checks and
				// are left out of the stored XML.
				FilterNullResourceItems(translation);
				// Key uniqueness is checked per translation; the same key may appear in different
				// languages.
				HashSet<string> hashSet2 = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				TranslationItem[] resourceItems = translation.ResourceItems;
				foreach (TranslationItem translationItem in resourceItems)
				{
					if (string.IsNullOrEmpty(translationItem.Key))
					{
						throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorResourceItemWithoutKeyTemplate, translation.Language), AdsBadParameter);
					}
					if (hashSet2.Contains(translationItem.Key))
					{
						throw new DirectoryComException(string.Format(CultureInfo.CurrentCulture, ManagementStrings.ErrorMultipleResourcesWithSameKeyTemplate, translationItem.Key, translation.Language), AdsBadParameter);
					}
					hashSet2.Add(translationItem.Key);
				}
			}
			string value = XmlSerializationHelper.SerializeObjectByXmlSerializer(translation, false, false);
			list.Add(value);
		}
		((IADs)obj).Put("adm-WebUITranslations", list.ToArray());
	}

	/// <summary>
	/// Default arguments for a report id: a location-type scope with a single base object created
	/// by the scope itself, and no client context. An empty id returns null.
	/// </summary>
	internal static AdmReportArguments CreateDefaultReportArguments(string reportId)
	{
		if (string.IsNullOrEmpty(reportId))
		{
			return null;
		}
		AdmReportArguments admReportArguments = new AdmReportArguments(reportId, null);
		AdmReportScope admReportScope = new AdmReportScope(ADM_REPORTSCOPETYPE_ENUM.ADM_REPORTSCOPETYPE_LOCATION);
		IAdmReportPredefinedObject admReportPredefinedObject = admReportScope.CreateBaseObject();
		admReportScope.BaseObjects = new IAdmReportPredefinedObject[1] { admReportPredefinedObject };
		admReportArguments.Scope = admReportScope;
		return admReportArguments;
	}

	/// <summary>
	/// Returns at once when there is nothing to remove, so the array is copied only when at least
	/// one item is null. Example: [a, null, b] becomes [a, b].
	/// </summary>
	private static void FilterNullResourceItems(Translation translation)
	{
		if (translation.ResourceItems == null || translation.ResourceItems.Length == 0 || translation.ResourceItems.All((TranslationItem x) => x != null))
		{
			return;
		}
		// The capacity is Length - 1 because at least one item is known to be null at this point.
		List<TranslationItem> list = new List<TranslationItem>(translation.ResourceItems.Length - 1);
		TranslationItem[] resourceItems = translation.ResourceItems;
		foreach (TranslationItem translationItem in resourceItems)
		{
			if (translationItem != null)
			{
				list.Add(translationItem);
			}
		}
		translation.ResourceItems = list.ToArray();
	}

	/// <summary>
	/// Only ConfigurationSettingsContainer values are prepared. A fresh context per call means the
	/// type lookup's directory search runs at most once per serialized value, and only if the
	/// container asks for a conversion.
	/// </summary>
	private static void BeforeSerialization(object objectToSerialize)
	{
		if (objectToSerialize is ConfigurationSettingsContainer configurationSettingsContainer)
		{
			BeforeSerializationContext context = new BeforeSerializationContext();
			configurationSettingsContainer.BeforeSerialization(context);
		}
	}

	/// <summary>
	/// An existing string array is reused without copying. An empty list skips GetInfoEx entirely,
	/// and the 0 argument fills the reserved parameter of that ADSI call.
	/// </summary>
	private static void FetchProperties(IAdmObject obj, IEnumerable<string> properties)
	{
		string[] propertyNames = properties as string[] ?? properties.ToArray();
		if (!propertyNames.IsNullOrEmpty())
		{
			((IADs)obj).GetInfoEx(propertyNames, 0);
		}
	}
}
