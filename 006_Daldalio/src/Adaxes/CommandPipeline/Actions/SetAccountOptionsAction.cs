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
			// is dropped from the command's list, so that value is never sent. Other operations, a
			// true value or an unreadable value are kept.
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
						// The command gets a copy of the action with its own list, so the action
						// keeps the entry for later targets of other directory types.
						SetAccountOptionsAction copy = (SetAccountOptionsAction)this.MemberwiseClone(false);
						copy.AdmPropertyList = this.CreatePropertyList();
						this.AdmPropertyList.CopyTo(copy.AdmPropertyList);
						copy.AdmPropertyList.ResetPropertyItem("adm-CanNotChangePassword");
						return copy.ToCommand(targetObject, sender, context);
					}
				}
			}

			return base.ToCommand(targetObject, sender, context);
		}

		#endregion
	}
#pragma warning restore CS0618 // Type or member is obsolete
}
