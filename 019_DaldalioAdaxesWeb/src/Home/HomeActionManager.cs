/*
 * Builds and caches the home-page action groups for a request. GetInstance looks first in the
 * request's Items, then in session state when session caching is on, and otherwise builds from
 * configuration. The result goes into Items so later calls in the same request reuse it. A session
 * entry is tied to the current user's whenChanged value: it is dropped when that value differs, or
 * by a static handler when the current user changes. The handler is subscribed once per
 * application domain. An action that throws while being built becomes an InvalidHomeAction instead
 * of breaking the panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Home
{
	public sealed class HomeActionManager
	{
		#region Helper fields

		/// <summary>
		/// The key to store manager instance in the context.
		/// </summary>
		internal const string InstanceKey = "HomeActionManager.Instance";
		#endregion

		#region Fields

		private ReadOnlyCollection<HomeActionGroup> groups;

		/// <summary>
		/// Lookup by id across all groups.
		/// </summary>
		private Dictionary<Guid, HomeAction> actions;

		/// <summary>
		/// Indicates whether <see cref="AuthenticationUtils.ChangeCurrentUser"/>
		/// event is subscribed.
		/// </summary>
		private static bool isChangeCurrentUserSubscribed = false;

		/// <summary>
		/// Lock object for the double-checked subscription, so that concurrent first requests
		/// attach the handler only once.
		/// </summary>
		private static readonly object changeCurrentUserSubscriptionSyncRoot = new object();
		#endregion

		#region Ctors

		internal HomeActionManager(IList<HomeActionGroup> groups)
		{
			if (groups == null)
			{
				throw new ArgumentNullException("groups");
			}

			this.groups = new ReadOnlyCollection<HomeActionGroup>(groups);
			this.actions = new Dictionary<Guid, HomeAction>();

			foreach (HomeActionGroup group in groups)
			{
				foreach (HomeAction action in group.Actions)
				{
					// If an id appears twice, the first action found wins. For example, ids A and
					// B in group 1 and B again in group 2 give two entries, with B from group 1;
					// both B actions still appear in their groups.
					if (!actions.ContainsKey(action.Id))
					{
						actions.Add(action.Id, action);
					}
				}
			}
		}
		#endregion

		#region Public static methods

		public static HomeActionManager GetInstance(IHttpContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			HomeActionManager manager;
			if (!context.Items.Contains(InstanceKey))
			{
				// Returns null only when caching is off or there is no session; otherwise it
				// returns a cached manager or builds a new one itself.
				manager = LoadFromSession(context);

				if (manager == null)
				{
					manager = CreateInstanceFromConfig(context);
				}

				context.Items.Add(InstanceKey, manager);
			}
			else
			{
				manager = (HomeActionManager)context.Items[InstanceKey];
			}

			return manager;
		}
		#endregion

		#region Public methods

		public HomeActionGroup[] GetActionGroups()
		{
			// Returns a copy of the array, so callers cannot change the manager's group list.
			HomeActionGroup[] actionGroups = new HomeActionGroup[this.groups.Count];
			this.groups.CopyTo(actionGroups, 0);
			return actionGroups;
		}

		/// <exception cref="ArgumentException">Action does not exist.</exception>
		public HomeAction GetAction(Guid actionId)
		{
			HomeAction action;
			if (!this.actions.TryGetValue(actionId, out action))
			{
				// An unknown id throws instead of returning null.
				throw new ArgumentException(Strings.ErrorActionNotExist);
			}

			return action;
		}
		#endregion

		#region Private methods

		private static HomeActionManager CreateInstanceFromConfig(IHttpContext context)
		{
			List<HomeActionGroup> groups = new List<HomeActionGroup>();

			// Ungrouped actions come first, as a group with a null title, and only when at least
			// one of them is enabled.
			HomeActionGroup group = CreateHomeActionGroup(
				null,
				WebInterfaceSection.ReadOnlyInstance.HomeComponent.ActionPanel.Actions,
				context);
			if (group != null)
			{
				groups.Add(group);
			}

			foreach (HomeActionGroupElement groupElement
				in WebInterfaceSection.ReadOnlyInstance.HomeComponent.ActionPanel.Groups)
			{
				// Disabled groups are skipped, and CreateHomeActionGroup also drops a group whose
				// actions are all disabled.
				if (groupElement.Enabled)
				{
					group = CreateHomeActionGroup(
						ConfigurationHelper.GetResourceString(groupElement.Title),
						groupElement.Actions,
						context);

					if (group != null)
					{
						groups.Add(group);
					}
				}
			}

			return new HomeActionManager(groups);
		}

		private static HomeActionGroup CreateHomeActionGroup(
			string title,
			HomeActionElementCollection actionElements,
			IHttpContext context)
		{
			List<HomeAction> actionCollection = new List<HomeAction>(actionElements.Count);
			foreach (HomeActionElement actionElement in actionElements)
			{
				if (actionElement.Enabled)
				{
					HomeAction action;
					try
					{
						action = CreateHomeAction(actionElement, context);
					}
					catch (Exception ex)
					{
						// Any exception from building, including configuration errors thrown by
						// action constructors, becomes an InvalidHomeAction that carries the
						// exception's message.
						action = new InvalidHomeAction(actionElement, ex.Message);
					}

					actionCollection.Add(action);
				}
			}

			if (actionCollection.Count == 0)
			{
				return null;
			}

			return new HomeActionGroup(title, actionCollection);
		}

		private static HomeAction CreateHomeAction(HomeActionElement actionElement, IHttpContext context)
		{
			return actionElement.CreateAction(context);
		}

		private static HomeActionManager LoadFromSession(IHttpContext context)
		{
			// The switch is checked first, so the handler is never subscribed while caching is
			// off.
			if (!WebInterfaceSection.ReadOnlyInstance.HomeComponent.ActionPanel.ActionsSessionCacheEnabled)
			{
				return null;
			}

			// Subscribes before the session check, so the handler is attached even when the first
			// request has no session.
			EnsureChangeCurrentUserSubscribed();

			if (context.Session == null)
			{
				return null;
			}

			AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
			// whenChanged acts as the freshness stamp; MinValue stands for "no user object" or
			// "unreadable", so two such requests still match each other.
			DateTime currentUserLastChanged = GetWhenModifiedValue(userInfo.AdmObject);

			if (context.Session.Contains(InstanceKey))
			{
				SessionState state = (SessionState)context.Session[InstanceKey];
				// Equal stamps reuse the cached manager. If the user's whenChanged has moved since
				// caching, the old entry is removed and a fresh manager is built and stored.
				if (state.CurrentUserLastChangedDate == currentUserLastChanged)
				{
					return state.Manager;
				}

				context.Session.Remove(InstanceKey);
			}

			HomeActionManager manager = CreateInstanceFromConfig(context);
			SessionState newState = new SessionState(manager, currentUserLastChanged);
			context.Session[InstanceKey] = newState;
			return manager;
		}

		private static DateTime GetWhenModifiedValue(IAdmUser admObject)
		{
			if (admObject == null)
			{
				return DateTime.MinValue;
			}

			try
			{
				// A COMException while reading the attribute also maps to MinValue.
				return (DateTime)admObject.Get("whenChanged");
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return DateTime.MinValue;
			}
		}

		private static void EnsureChangeCurrentUserSubscribed()
		{
			if (!HomeActionManager.isChangeCurrentUserSubscribed)
			{
				lock (changeCurrentUserSubscriptionSyncRoot)
				{
					// Checked again inside the lock, because another thread may have subscribed
					// between the first check and taking the lock.
					if (!HomeActionManager.isChangeCurrentUserSubscribed)
					{
						AuthenticationUtils.ChangeCurrentUser += AuthenticationUtils_ChangeCurrentUser;
						HomeActionManager.isChangeCurrentUserSubscribed = true;
					}
				}
			}
		}

		private static void AuthenticationUtils_ChangeCurrentUser(object sender, ChangeCurrentUserEventArgs e)
		{
			// Clearing the session entry makes the next GetInstance outside this request rebuild
			// the groups for the new user; the current request's Items are left as they are.
			if (e.Context.Session != null)
			{
				e.Context.Session.Remove(InstanceKey);
			}
		}
		#endregion

		#region Nested types

		/// <summary>
		/// Session payload that pairs a manager with the whenChanged stamp it was built against.
		/// </summary>
		private class SessionState
		{
			private readonly HomeActionManager manager;

			private readonly DateTime currentUserLastChangedDate;

			public SessionState(HomeActionManager manager, DateTime currentUserLastChangedDate)
			{
				this.manager = manager;
				this.currentUserLastChangedDate = currentUserLastChangedDate;
			}

			public HomeActionManager Manager
			{
				get { return manager; }
			}

			public DateTime CurrentUserLastChangedDate
			{
				get { return currentUserLastChangedDate; }
			}
		}
		#endregion
	}
}
