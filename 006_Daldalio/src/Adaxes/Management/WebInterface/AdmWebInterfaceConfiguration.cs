using System;
using System.IO;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using System.Text.Json;
using Daldalio.Adaxes.Management.WebInterface.TopLevelElements;
using Daldalio.Adaxes.Management.WebInterface.SignIn;

namespace Daldalio.Adaxes.Management.WebInterface
{
	/// <summary>
	/// This class represents a web interface configuration in the Web Interface Configuration container.
	/// </summary>
	[DirectoryObjectType("adm-WebUITypeConfiguration")]
	public class AdmWebInterfaceConfiguration :
		AdmContainer,
		Interop.Adsi.Management.WebInterface.IAdmWebInterfaceConfiguration,
		Interop.Adsi.IAdmConfigObjectJson
	{
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmWebInterfaceConfigurationPipelined),
			typeof(Interop.Adsi.Management.WebInterface.IAdmWebInterfaceConfiguration));

		/// <summary>
		/// Gap between the automatically assigned priorities of consecutive portals, so a portal
		/// can be placed between two others without renumbering.
		/// </summary>
		internal const int PriorityStep = 10;

		private const int ErrorBadParameter = unchecked((int)0x80005007);

		/// <summary>
		/// Initializes the <see cref="AdmWebInterfaceConfiguration"/> instance.
		/// </summary>
		public AdmWebInterfaceConfiguration()
		{ }

		/// <summary>
		/// Initializes the <see cref="AdmWebInterfaceConfiguration"/> instance.
		/// </summary>
		/// <param name="objectInfo">The object information.</param>
		/// <param name="entry">The found entry.</param>
		public AdmWebInterfaceConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{ }

		#region IAdmConfigObjectJson

		/// <summary>
		/// Serializes this configuration object to JSON.
		/// </summary>
		/// <param name="paramsJsonArg">JSON-serialized params.</param>
		/// <returns>JSON representation of this object.</returns>
		public string ToJson(string paramsJsonArg)
		{
			return WebInterfaceCommonConfigHelper.WebInterfaceConfigToJson(this, paramsJsonArg);
		}

		/// <summary>
		/// Deserializes this configuration object from JSON.
		/// </summary>
		/// <param name="paramsJsonArg">JSON-serialized params (unused).</param>
		/// <param name="dataJsonArg">JSON state of the object.</param>
		public void FromJson(string paramsJsonArg, string dataJsonArg)
		{
			WebInterfaceCommonConfigHelper.WebInterfaceConfigFromJson(this, dataJsonArg);
		}

		#endregion

		/// <summary>
		/// Gets the object type info.
		/// </summary>
		/// <value>The <see cref="AdmObjectTypeInfo"/> object.</value>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}

		/// <summary>
		/// Creates the <see cref="AdmWebInterfaceConfigurationPipelined"/>.
		/// </summary>
		/// <returns>A COM-visible instance of the <see cref="AdmWebInterfaceConfiguration"/> class.</returns>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmWebInterfaceConfigurationPipelined(this);
		}

		/// <summary>
		/// Creates a new object in the directory on the basis of the current instance.
		/// </summary>
		/// <param name="writePropertiesContext">Indicates the context for property modifications.</param>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException("writePropertiesContext");
			}

			// The name comes from the leaf of the new object's DN, because on creation it is not
			// passed as a "name" property.
			EnsureNameIsValid(ObjectInfo.DN.Leaf.Value);

			PropertyModification modification;
			// With no type ID supplied, a fresh GUID is generated and needs no uniqueness search;
			// a supplied ID is checked against the other portals.
			if (!writePropertiesContext.PropertiesToWrite.TryGetValue(
				"adm-WebUITypeID", out modification))
			{
				modification = new PropertyModification(
					"adm-WebUITypeID",
					ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					Guid.NewGuid().ToByteArray());
				writePropertiesContext.PropertiesToWrite.Add(
					"adm-WebUITypeID", modification);
			}
			else
			{
				EnsureWebInterfaceUnique(modification);
			}

			// Object ID is the same as Type ID so assign it now
			PropertyModification idModification = new PropertyModification(
				"adm-ObjectID",
				ADSTYPEENUM.ADSTYPE_OCTET_STRING,
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
				modification.Values[0]);
			writePropertiesContext.PropertiesToWrite["adm-ObjectID"] =
				idModification;

			bool writePriority = false;
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey(
				"adm-Priority"))
			{
				writePriority = true;
			}
			else
			{
				PropertyModification priorityModification =
					writePropertiesContext.PropertiesToWrite[
					"adm-Priority"];
				try
				{
					// A priority of -1 asks for an automatic value, so it is replaced like a
					// missing one; a value that cannot be read as int is kept as given.
					if (priorityModification.GetValue<int>() == -1)
					{
						writePriority = true;
					}
				}
				catch (InvalidCastException)
				{
				}
			}

			if (writePriority)
			{
				// The new portal sorts after every existing one: if the highest priority in use is
				// 30, it gets 40; with none found it gets 10.
				int lowestPriority = GetLowestPriority();
				PropertyModification priorityModification =
					new PropertyModification(
					"adm-Priority",
					ADSTYPEENUM.ADSTYPE_INTEGER,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					lowestPriority + PriorityStep);
				writePropertiesContext.PropertiesToWrite[
					"adm-Priority"] = priorityModification;
			}

			base.CreateObject(writePropertiesContext);
		}

		/// <summary>
		/// Modifies the properties of the object in the directory.
		/// </summary>
		/// <param name="writePropertiesContext">Indicates the context for property modifications.</param>
		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			if (writePropertiesContext == null)
			{
				throw new ArgumentNullException("writePropertiesContext");
			}

			PropertyModification namePropertyMod;
			// On modify, the name is checked only when it is being set to a value; clearing it or
			// leaving it unchanged skips the check.
			if (writePropertiesContext.OriginalPropertiesToWrite.TryGetValue(
				"name", out namePropertyMod) &&
				namePropertyMod.ControlCode ==
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
				namePropertyMod.Values.Count > 0)
			{
				EnsureNameIsValid((string)namePropertyMod.Values[0]);
			}

			PropertyModification modification;
			if (writePropertiesContext.OriginalPropertiesToWrite.
				TryGetValue("adm-WebUITypeID", out modification))
			{
				EnsureWebInterfaceUnique(modification);

				// Object ID is the same as Type ID so modify it now
				PropertyModification idModification = new PropertyModification(
					"adm-ObjectID",
					ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					modification.Values[0]);
				writePropertiesContext.PropertiesToWrite["adm-ObjectID"] =
					idModification;
			}

			base.ModifyObject(writePropertiesContext);
		}

		private static void EnsureNameIsValid(String value)
		{
			// An empty or null name passes here, so any rule against empty names has to be
			// enforced elsewhere.
			if (String.IsNullOrEmpty(value))
			{
				return;
			}
			// A name may not start or end with a dot; for example ".portal" and "portal." are
			// rejected, while "my.portal" is accepted.
			if (value[0] == '.' || value[value.Length - 1] == '.')
			{
				throw new Adsi.Exceptions.DirectoryComException(
					ManagementStrings.WebUINameCannotStartWithDot, ErrorBadParameter);
			}

			// These characters are rejected anywhere in the name, so each portal name has to be
			// free of all of them.
			foreach (char c in value)
			{
				switch (c)
				{
					case '#':
					case '%':
					case '&':
					case '+':
					case '\\':
					case '/':
					case '<':
					case '>':
					case '?':
						throw new Adsi.Exceptions.DirectoryComException(
							ManagementStrings.WebUINameCannotHaveInvalidChars, ErrorBadParameter);
				}
			}
		}

		private void EnsureWebInterfaceUnique(
			PropertyModification modification)
		{
			// The type ID cannot be cleared or deleted, because adm-ObjectID is derived from it
			// and every portal must keep one.
			switch (modification.ControlCode)
			{
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
				case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
					throw new Adsi.Exceptions.UnwillingToPerformException();
			}

			// Only an update carries a new value to check; other control codes pass through
			// unchecked.
			if (modification.ControlCode !=
				ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
			{
				return;
			}

			// Exactly one GUID must be supplied, because only Values[0] is searched for and copied
			// into adm-ObjectID.
			if (modification.Values.Count != 1)
			{
				throw new Adsi.Exceptions.UnwillingToPerformException();
			}

			byte[] guidValue = (byte[])modification.Values[0];

			CompoundCriteriaItem terms = new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					new SimpleCriteriaItem
					{
						Property = "adm-WebUITypeID",
						Operator = "eq",
						Values = { guidValue }
					},
					new SimpleCriteriaItem
					{
						Property = "objectGuid",
						Operator = "ne",
						Values = { ObjectInfo.ObjectGuid }
					}
				}
			};

			// The search excludes this object by its GUID, so re-saving the same ID on the same
			// portal does not count as a conflict.
			Directory.Criteria.Criteria criteria = new Directory.Criteria.Criteria().AddType(
				"*", terms);

			using (ISearchResultIterator iterator =
				DirectorySearcherBuilder.Default(
					BackendInfo.GetContainerPath("WebUIConfigurationContainer"))
				.SizeLimit(1)
				.DoNotLoadProperties()
				.Criteria(criteria)
				.Build()
				.ExecuteSearch())
			{
				AdmSearchResult[] results = iterator.FetchAll();
				if (results.Length != 0)
				{
					throw new Adsi.Exceptions.DirectoryComException(
						ManagementStrings.ErrorWebUIIdConflict,
						ComHresult.FromWin32(5010));
				}
			}
		}

		/// <summary>
		/// Returns the highest adm-Priority among portal configurations in the container, or 0 when
		/// none has one or the search fails.
		/// </summary>
		private static int GetLowestPriority()
		{
			DirectorySearcher searcher =
				DirectorySearcherBuilder.Default(
				BackendInfo.GetContainerPath("WebUIConfigurationContainer"))
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.Sort(new AdmSortOption(
				"adm-Priority",
				AdmSortDirection.Descending))
				.SizeLimit(1)
				.AddPropertiesToLoad("adm-Priority")
				.Criteria(new Directory.Criteria.Criteria().AddType(
				"adm-WebUITypeConfiguration"))
				.Build();

			try
			{
				foreach (AdmSearchResult result in searcher)
				{
					// The sort puts objects without a priority last, so if even the first result
					// lacks one, no configuration has a priority.
					if (!result.Properties.Contains(
						"adm-Priority"))
					{
						// There are no configs with a priority value
						return 0;
					}
					// Return the highest value currently in use
					return (int)result.Properties["adm-Priority"].Value;
				}
				// There are no configurations other than the default one
				return 0;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// There are no configurations other than the default one
				return 0;
			}
		}
	}

	/// <summary>
	/// This class represents a COM-visible <see cref="AdmWebInterfaceConfiguration"/> class.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmWebInterfaceConfigurationPipelined :
		AdmContainerPipelined,
		Interop.Adsi.Management.WebInterface.IAdmWebInterfaceConfiguration,
		Interop.Adsi.IAdmConfigObjectJson
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebInterfaceConfigurationPipelined"/> class.
		/// </summary>
		/// <param name="nonPipelinedObject">The non-pipelined configuration object.</param>
		public AdmWebInterfaceConfigurationPipelined(AdmWebInterfaceConfiguration nonPipelinedObject)
			: base(nonPipelinedObject)
		{ }

		#region IAdmConfigObjectJson

		/// <summary>
		/// Serializes this configuration object to JSON.
		/// </summary>
		/// <param name="paramsJsonArg">JSON-serialized params.</param>
		/// <returns>JSON representation of this object.</returns>
		public string ToJson(string paramsJsonArg)
		{
			return WebInterfaceCommonConfigHelper.WebInterfaceConfigToJson(this, paramsJsonArg);
		}

		/// <summary>
		/// Deserializes this configuration object from JSON.
		/// </summary>
		/// <param name="paramsJsonArg">JSON-serialized params (unused).</param>
		/// <param name="dataJsonArg">JSON state of the object.</param>
		public void FromJson(string paramsJsonArg, string dataJsonArg)
		{
			WebInterfaceCommonConfigHelper.WebInterfaceConfigFromJson(this, dataJsonArg);
		}

		#endregion
	}

	/// <summary>
	/// Reads and writes the sign-in settings stored as serialized values on a directory object;
	/// when no value is stored, the getters return new default settings.
	/// </summary>
	internal static class CommonSignInConfigHelper
	{
		#region Password Self-Service

		public static PasswordSelfServiceSettings GetSignInPasswordSelfService(
			IAdmObject admObject)
		{
			return WebInterfaceCommonConfigHelper.DeserializeValue<PasswordSelfServiceSettings>(
				admObject,
				"adm-WebUIPasswordSelfService",
				() => new PasswordSelfServiceSettings(),
				null);
		}

		public static void SetSignInPasswordSelfService(
			IAdmObject admObject, PasswordSelfServiceSettings value)
		{
			WebInterfaceCommonConfigHelper.SerializeValue(admObject, "adm-WebUIPasswordSelfService", value);
		}

		#endregion

		#region Web Interface Selection

		/// <summary>
		/// The referencedObjects dictionary is passed to deserialization so it can collect
		/// information about the directory objects the selection settings refer to.
		/// </summary>
		public static WebInterfaceSelectionSettings GetWebInterfaceSelection(
			IAdmObject admObject,
			System.Collections.Generic.Dictionary<Daldalio.Adaxes.Models.DirectoryObjectKey, Daldalio.Adaxes.Models.Directory.DirectoryObjectReference.ReferencedObjectInfoDto> referencedObjects = null)
		{
			return WebInterfaceCommonConfigHelper.DeserializeValue<WebInterfaceSelectionSettings>(
				admObject,
				"adm-WebUISignInTargetWebUISelection",
				() => new WebInterfaceSelectionSettings(),
				referencedObjects);
		}

		public static void SetWebInterfaceSelection(
			IAdmObject admObject, WebInterfaceSelectionSettings value)
		{
			WebInterfaceCommonConfigHelper.SerializeValue(admObject, "adm-WebUISignInTargetWebUISelection", value);
		}

		#endregion
	}
}
