using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
#pragma warning disable CS0618 // Type or member is obsolete
	/// <summary>
	/// This action sets multiple directory object account options.
	/// </summary>
	[DirectorySerializable]
	[ComVisible(true)]
    public class SetAccountOptionsAction : SetPropertiesAction, IAdmSetAccountOptionsAction
	{
		#region Construcors

		public SetAccountOptionsAction()
			: base()
		{
		}

        public SetAccountOptionsAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
		{
		}

        internal SetAccountOptionsAction(AdmPropertyList propertyList, ClientContext clientContext, bool pipelined)
            : base(propertyList, clientContext, pipelined)
		{
		}

		#endregion

		#region ActionBase members

		/// <summary>
		/// Converts this action to a command to be exectued against the specified directory object.
		/// </summary>
		/// <param name="targetObject">Target object to execute a command against.</param>
		public override ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context)
		{
			// Only for LDAP objects: a pending update that sets adm-CanNotChangePassword to false
			// is dropped from the list before the command is built, so that value is never sent.
			// Other operations, a true value or an unreadable value are kept.
			if (targetObject.DirectoryType == DirectoryType.OnPremise)
			{
				if (this.AdmPropertyList.ContainsEntry("adm-CanNotChangePassword"))
				{
					IADsPropertyEntry entry = this.AdmPropertyList.GetEntryWithoutCloning("adm-CanNotChangePassword");
					bool value;
					if (entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE &&
						AdsPropertyEntry.TryExtractValue(entry, out value) &&
						value == false)
					{
						// This changes the action's own property list, so the reset stays in
						// effect for later calls on the same instance.
						this.AdmPropertyList.ResetPropertyItem("adm-CanNotChangePassword");
					}
				}
			}

			return base.ToCommand(targetObject, sender, context);
		}

		#endregion
	}
#pragma warning restore CS0618 // Type or member is obsolete
}
