/*
 * Pipelined counterpart of AdmWebInterfaceConfigContainer, exposed to COM, with the same members
 * delegating to AdmWebInterfaceConfigContainerHelper. The helper receives this object and its own
 * client context and Pipelined flag, so searches and bindings follow this object's mode. Behaviour
 * otherwise matches the non-pipelined class, including the unsupported FromJson.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Management.WebInterface
{
	[ComVisible(true)]
	public class AdmWebInterfaceConfigContainerPipelined : AdmContainerPipelined, IAdmConfigObjectJson, IAdmWebInterfaceConfigurationContainer
	{
		public AdmWebInterfaceConfigContainerPipelined (AdmWebInterfaceConfigContainer nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		public string ToJson (string paramsJsonArg)
		{
			return AdmWebInterfaceConfigContainerHelper.WebInterfaceConfigsToJson(this, paramsJsonArg);
		}

		public void FromJson (string paramsJsonArg, string dataJsonArg)
		{
			// The container supports JSON export only, so any import attempt throws, the same as
			// the non-pipelined class.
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
			// An empty name or id is rejected before the helper builds its OR search over cn, type
			// id and object GUID.
			ExceptionHelper.ThrowIfNullOrEmpty(nameOrIdArg, "nameOrIdArg");

			return AdmWebInterfaceConfigContainerHelper.GetConfiguration(ObjectInfo.ClientContext, Pipelined, nameOrIdArg);
		}

		public IAdmWebInterfaceConfiguratorSettings ConfiguratorConfig
		{
			get
			{
				// Settings come from this object's "adm-ConfiguratorSettings" value; writes go
				// back to that same value.
				return AdmWebInterfaceConfigContainerHelper.GetConfiguratorSettings(this);
			}
			set
			{
				AdmWebInterfaceConfigContainerHelper.SetConfiguratorSettings(this, value);
			}
		}

		public IAdmTop GetConfiguration (Func<IAdmTop, bool> predicateArg)
		{
			// The predicate is checked up front because the helper calls it on each bound
			// configuration without a null check.
			ExceptionHelper.ThrowIfNull(predicateArg, "predicateArg");

			return AdmWebInterfaceConfigContainerHelper.GetConfiguration(ObjectInfo.ClientContext, Pipelined, predicateArg);
		}
	}
}
