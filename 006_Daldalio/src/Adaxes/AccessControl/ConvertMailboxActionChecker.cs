/*
 * Decides whether the caller may convert a mailbox to the requested type. The target must have a
 * DN path. The requested type is mapped to one conversion right, and the caller's control-access
 * rights on the object are fetched. A deny on the generic "any type" right or on the specific
 * right fails the command. Otherwise at least one of the two must be granted. Every failure is
 * reported as access denied.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	public class ConvertMailboxActionChecker : ExtendedRightCommandChecker
	{
		protected override bool CanCheck(ICommand command)
		{
			if (command == null) throw new ArgumentNullException("command");
			return command.Action is IAdmConvertMailboxAction;
		}

		protected override void Preprocess(ICommand command)
		{
			if (command == null) throw new ArgumentNullException("command");

			// A command whose action is not a conversion action is refused rather than let
			// through.
			if (!(command.Action is IAdmConvertMailboxAction action))
			{
				FailCommandWithAccessDenied(command);
				return;
			}

			IAdmObject targetObject = command.TargetObject.AsNonPipelined();
			if (targetObject.ObjectInfo.Path.PathType != AdsPathType.DN)
			{
				FailCommandWithAccessDenied(command);
				return;
			}

			IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(targetObject.ObjectInfo.Path.Server);
			var targetObjectDN = new DN(targetObject.ObjectInfo.Path.DN);

			// Only the control-access right is requested, since mailbox conversion is judged by
			// extended rights alone.
			var accessInfoByDNs = ObjectAccessInfoFetcher.GetAccessInfo(
				serverInfo,
				new[] { targetObjectDN },
				command.ClientContext.AccessToken,
				ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS);		// extended rights

			if (!accessInfoByDNs.TryGetValue(targetObjectDN, out var accessInfoByDN))
			{
				FailCommandWithAccessDenied(command);
				return;
			}

			Guid convertRight;
			// For example, SHARED maps to ConvertToSharedMailbox, and the command then needs that
			// right or ConvertToAnyMailboxType.
			switch (action.MailboxType)
			{
				case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_REGULAR:
					convertRight = ExtendedRights.ConvertToRegularMailbox;
					break;
				case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_SHARED:
					convertRight = ExtendedRights.ConvertToSharedMailbox;
					break;
				case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_ROOM:
					convertRight = ExtendedRights.ConvertToRoomMailbox;
					break;
				case ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_EQUIPMENT:
					convertRight = ExtendedRights.ConvertToEquipmentMailbox;
					break;
				default:
					// unexpected mailbox type, fail command with AccessDenied exception
					FailCommandWithAccessDenied(command);
					return;
			}

			ObjectAccessRightInfo extendedRightsInfo = accessInfoByDN.ExtendedRightsInfo;

			// A deny wins over any grant: a denied generic right fails the command even if the
			// specific right is granted.
			if (extendedRightsInfo.IsObjectRightDenied(ExtendedRights.ConvertToAnyMailboxType)
				|| extendedRightsInfo.IsObjectRightDenied(convertRight))
			{
				FailCommandWithAccessDenied(command);
			}
			else
			{
				// With no deny present, the command passes if either the generic or the specific
				// right is granted.
				if (!extendedRightsInfo.IsObjectRightGranted(ExtendedRights.ConvertToAnyMailboxType)
					&& !extendedRightsInfo.IsObjectRightGranted(convertRight))
				{
					FailCommandWithAccessDenied(command);
				}
			}
		}

		protected override void Postprocess(ICommand command)
		{
		}
	}
}
