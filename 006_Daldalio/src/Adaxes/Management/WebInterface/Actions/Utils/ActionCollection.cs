/*
 * Keeps an ordered list of web interface actions behind count, add, indexed get and remove, clear
 * and enumeration, and reports out-of-range indexes as a COM exception. Create is a factory that
 * maps each ActionType value to a new instance of its action class. ToActionHolders and
 * RestoreFromActionHolders convert the list to and from ActionHolder wrappers, which is how the
 * owning ActionGroup writes it to XML and reads it back in order. AddChildContainers adds every
 * stored action to the child list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.Utils
{
	// ActionCollection
	public class ActionCollection : ConfigurationSettingsContainer, IEnumerable
	{
		public int Count
		{
			get { return container.Count; }
		}

		/// <summary>
		/// Null is rejected here, so the list never holds null entries. ToActionHolders relies on
		/// this, because the ActionHolder constructor throws on null.
		/// </summary>
		public void Add(ActionBase actionArg)
		{
			if (actionArg == null)
			{
				throw new ArgumentNullException("actionArg");
			}
			container.Add(actionArg);
		}

		public void Clear()
		{
			container.Clear();
		}

		public ActionBase GetItem(int indexArg)
		{
			// Valid indexes run from 0 to Count - 1. With 3 actions, both 3 and -1 throw, and so
			// does any index on an empty collection.
			if (indexArg < 0 || indexArg >= container.Count)
			{
				throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
			}

			return container[indexArg];
		}

		public void Remove(int indexArg)
		{
			if (indexArg < 0 || indexArg >= container.Count)
			{
				throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
			}
			container.RemoveAt(indexArg);
		}

		public static ActionBase Create(ActionType typeArg)
		{
			switch (typeArg)
			{
				case ActionType.Create:
					return new CreateObjectAction();

				case ActionType.Modify:
					return new ModifyObjectAction();

				case ActionType.Copy:
					return new CopyObjectAction();

				case ActionType.View:
					return new ViewObjectAction();

				case ActionType.ResetPassword:
					return new ResetPasswordAction();

				case ActionType.ChangePassword:
					return new ChangePasswordAction();

				case ActionType.EnableAccount:
					return new EnableAccountAction();

				case ActionType.DisableAccount:
					return new DisableAccountAction();

				case ActionType.UnlockAccount:
					return new UnlockAccountAction();

				case ActionType.Move:
					return new MoveObjectAction();

				case ActionType.AddGroupMember:
					return new AddGroupMemberAction();

				case ActionType.RemoveGroupMember:
					return new RemoveGroupMemberAction();

				case ActionType.ManageGroupMembers:
					return new ManageGroupMembersAction();

				case ActionType.Delete:
					return new DeleteObjectAction();

				case ActionType.CreateExchangeMailbox:
					return new CreateExchangeMailboxAction();

				case ActionType.EditExchangeProperties:
					return new ModifyExchangePropertiesAction();

				case ActionType.MoveExchangeMailbox:
					return new MoveExchangeMailboxAction();

				case ActionType.EditMicrosoft365Properties:
					return new ModifyM365PropertiesAction();

				case ActionType.SendSms:
					return new SendSmsAction();

				case ActionType.CustomCommand:
					return new CustomCommandAction();

				case ActionType.Url:
					return new UrlAction();

				case ActionType.RestoreDeletedObject:
					return new RestoreObjectAction();

				case ActionType.ConvertMailbox:
					return new ConvertMailboxAction();

				case ActionType.ResetMfa:
					return new ResetMfaAction();

				// Any ActionType value without a case here, including a value the enum does not
				// define, throws instead of returning null.
				default:
					throw new ArgumentOutOfRangeException("typeArg");
			}
		}

		internal ActionHolder[] ToActionHolders()
		{
			// Each call builds a new array with one holder per action, in list order.
			return container.Select(x => new ActionHolder(x)).ToArray();
		}

		internal void RestoreFromActionHolders(ActionHolder[] holders)
		{
			// The collection is cleared first, so a null array leaves it empty instead of keeping
			// the old actions.
			container.Clear();

			if (holders == null)
				return;

			foreach (ActionHolder a in holders)
			{
				// Null holders are skipped, and so are holders whose action was never set. For
				// example, [h1, null, h3] restores two actions in their original order.
				if (a?.Action != null)
					container.Add(a.Action);
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);

			// The base class's children come first, then the actions in list order.
			foreach (ActionBase action in container)
			{
				children.Add(action);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return container.GetEnumerator();
		}

		private readonly List<ActionBase> container = new List<ActionBase>();
	}
}
