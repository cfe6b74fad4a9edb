/*
 * Represents the container of web interface configuration objects and gives access to the
 * configurations inside it. Each member passes its client context and its Pipelined flag to
 * AdmWebInterfaceConfigContainerHelper, which does the directory search and binding. FromJson is
 * not supported. CreatePipelinedObject and ObjectTypeInfo link this type to
 * AdmWebInterfaceConfigContainerPipelined, which exposes the same members.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Management.WebInterface
{
	[DirectoryObjectType("adm-WebUIConfigurationContainer")]
	public class AdmWebInterfaceConfigContainer : AdmContainer, IAdmConfigObjectJson, IAdmWebInterfaceConfigurationContainer
	{
		public AdmWebInterfaceConfigContainer ()
		{
		}

		public AdmWebInterfaceConfigContainer (AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		public string ToJson (string paramsJsonArg)
		{
			return AdmWebInterfaceConfigContainerHelper.WebInterfaceConfigsToJson(this, paramsJsonArg);
		}

		public void FromJson (string paramsJsonArg, string dataJsonArg)
		{
			// The container supports JSON export only, so any import attempt throws.
			throw new NotSupportedException();
		}

		public IAdmDirectoryChangesTracker GetChangesTracker ()
		{
			return AdmWebInterfaceConfigContainerHelper.GetChangesTracker(this);
		}

		public IAdmCommonSignInConfiguration GetCommonSignInConfig ()
		{
			return AdmWebInterfaceConfigContainerHelper.GetCommonSignInConfig(ObjectInfo.ClientContext, Pipelined);
		}

		public IAdmWebInterfaceConfiguration[] GetAllWebInterfaceConfigs ()
		{
			return AdmWebInterfaceConfigContainerHelper.GetWebInterfaceConfigs(ObjectInfo.ClientContext, Pipelined);
		}

		public IAdmTop GetConfig (string nameOrIdArg)
		{
			// An empty name or id is rejected here before any directory search is built.
			ExceptionHelper.ThrowIfNullOrEmpty(nameOrIdArg, "nameOrIdArg");

			return AdmWebInterfaceConfigContainerHelper.GetConfiguration(ObjectInfo.ClientContext, Pipelined, nameOrIdArg);
		}

		/// <summary>
		/// Read from and written to the container's "adm-ConfiguratorSettings" value as serialized
		/// data.
		/// </summary>
		public IAdmWebInterfaceConfiguratorSettings ConfiguratorConfig
		{
			get
			{
				return AdmWebInterfaceConfigContainerHelper.GetConfiguratorSettings(this);
			}
			set
			{
				AdmWebInterfaceConfigContainerHelper.SetConfiguratorSettings(this, value);
			}
		}

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return objectTypeInfo;
			}
		}

		protected override AdmObjectPipelined CreatePipelinedObject ()
		{
			return new AdmWebInterfaceConfigContainerPipelined(this);
		}

		/// <summary>
		/// Binds the configurations one at a time and returns the first one the predicate accepts,
		/// or null if none matches.
		/// </summary>
		public IAdmTop GetConfiguration (Func<IAdmTop, bool> predicate)
		{
			ExceptionHelper.ThrowIfNull(predicate, "predicate");

			return AdmWebInterfaceConfigContainerHelper.GetConfiguration(ObjectInfo.ClientContext, Pipelined, predicate);
		}

		/// <summary>
		/// Shared by all instances; pairs the pipelined class with the COM interface this type
		/// exposes.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmWebInterfaceConfigContainerPipelined), typeof(IAdmWebInterfaceConfigurationContainer));
	}
}
