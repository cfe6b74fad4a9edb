/*
 * Holds an ordered list of web interface actions behind a COM-style collection interface. It
 * offers index-checked access, a factory for new actions, and conversion to and from holder
 * arrays. Added items must be AdmWebUIAction instances, because Add casts to that class. Each
 * action in the list is also reported as a child container, in list order, after the base's own
 * children.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	public class AdmWebUIActionCollection : AdmWebUIConfigurationSettingsContainer, IAdmWebUIActionCollection, IEnumerable
	{
		public IEnumerator GetEnumerator()
		{
			return container.GetEnumerator();
		}

		public int Count => container.Count;

		public void Add(IAdmWebUIAction actionArg)
		{
			if (actionArg == null)
			{
				throw new ArgumentNullException("actionArg");
			}
			// An IAdmWebUIAction implemented by any other class fails this cast with
			// InvalidCastException. Duplicates are not checked, so the same instance can appear
			// twice.
			container.Add((AdmWebUIAction)actionArg);
		}

		public void Clear()
		{
			container.Clear();
		}

		public IAdmWebUIAction GetItem(int indexArg)
		{
			// Valid indexes run from 0 to Count - 1. With three actions, index 3 or -1 throws a
			// COM exception built from a fixed error code rather than ArgumentOutOfRangeException.
			if (indexArg < 0 || indexArg >= container.Count)
			{
				throw new ComExceptionBuilder(-2147463160).CreateException();
			}
			return container[indexArg];
		}

		public void Remove(int indexArg)
		{
			if (indexArg < 0 || indexArg >= container.Count)
			{
				throw new ComExceptionBuilder(-2147463160).CreateException();
			}
			// Later actions shift down one index, so removing index 1 from [a, b, c] leaves [a,
			// c].
			container.RemoveAt(indexArg);
		}

		/// <summary>
		/// The new action is returned without being added; the caller must pass it to Add.
		/// ADM_WEBUI_ACTION_TYPE_UNKNOWN is not listed, so it reaches the default branch and
		/// throws. Unknown elements are wrapped by AdmWebUIUnknownAction.Create instead.
		/// </summary>
		public IAdmWebUIAction Create(ADM_WEBUI_ACTION_TYPE_ENUM typeArg)
		{
			switch (typeArg)
			{
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT:
				return new AdmWebUICreateObjectAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT:
				return new AdmWebUIModifyObjectAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT:
				return new AdmWebUICopyObjectAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT:
				return new AdmWebUIViewObjectAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD:
				return new AdmWebUIResetPasswordAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CHANGE_PASSWORD:
				return new AdmWebUIChangePasswordAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ENABLE_ACCOUNT:
				return new AdmWebUIEnableAccountAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DISABLE_ACCOUNT:
				return new AdmWebUIDisableAccountAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_UNLOCK_ACCOUNT:
				return new AdmWebUIUnlockAccountAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_OBJECT:
				return new AdmWebUIMoveObjectAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_ADD_GROUP_MEMBER:
				return new AdmWebUIAddGroupMemberAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_REMOVE_GROUP_MEMBER:
				return new AdmWebUIRemoveGroupMemberAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MANAGE_GROUP_MEMBERS:
				return new AdmWebUIManageGroupMembersAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_DELETE_OBJECT:
				return new AdmWebUIDeleteObjectAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_EXCHANGE_MAILBOX:
				return new AdmWebUICreateExchangeMailboxAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES:
				return new AdmWebUIModifyExchangePropertiesAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MOVE_EXCHANGE_MAILBOX:
				return new AdmWebUIMoveExchangeMailboxAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_O365_PROPERTIES:
				return new AdmWebUIModifyO365PropertiesAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_SEND_SMS:
				return new AdmWebUISendSmsAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CUSTOM_COMMAND:
				return new AdmWebUICustomCommandAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_EXTERNAL_LINK:
				return new AdmWebUIExternalLinkAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESTORE_OBJECT:
				return new AdmWebUIRestoreObjectAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CONVERT_MAILBOX:
				return new AdmWebUIConvertMailboxAction();
			case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION:
				return new AdmWebUIResetMultifactorAuthenticationAction();
			default:
				throw new ArgumentOutOfRangeException("typeArg");
			}
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			// The list is typed as AdmWebUIAction, so this cast cannot fail.
			foreach (AdmWebUIAction item in container)
			{
				children.Add(item);
			}
		}

		internal AdmWebUIActionHolder[] ToActionHolders()
		{
			// Produces one holder per action, in list order. The array is a new snapshot, so later
			// Add or Remove calls do not change it.
			return container.Select((AdmWebUIAction x) => new AdmWebUIActionHolder(x)).ToArray();
		}

		internal void RestoreFromActionHolders(AdmWebUIActionHolder[] holders)
		{
			// Clearing first means a null array empties the collection instead of keeping the old
			// actions.
			container.Clear();
			if (holders == null)
			{
				return;
			}
			foreach (AdmWebUIActionHolder holder in holders)
			{
				// Null holders and holders without an action are skipped, so restoring [h1, null,
				// h3] gives two actions in that order.
				if (holder != null && holder.Action != null)
				{
					container.Add(holder.Action);
				}
			}
		}

		/// <summary>
		/// This readonly list is emptied by Clear or RestoreFromActionHolders but never replaced.
		/// </summary>
		private readonly List<AdmWebUIAction> container = new List<AdmWebUIAction>();
	}
}
