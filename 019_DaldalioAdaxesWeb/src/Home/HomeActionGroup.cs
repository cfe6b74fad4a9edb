/*
 * Pairs an optional title with a read-only view of a list of home actions; the title may be null
 * but the list may not.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Home
{
	public class HomeActionGroup
	{
		#region Fields

		private string title;

		private ReadOnlyCollection<HomeAction> actions;
		#endregion

		#region Ctors

		public HomeActionGroup(string title, IList<HomeAction> actions)
		{
			if (actions == null)
			{
				throw new ArgumentNullException("actions");
			}

			this.title = title;
			// ReadOnlyCollection wraps the given list instead of copying it, so later changes to
			// that list show through Actions.
			this.actions = new ReadOnlyCollection<HomeAction>(actions);
		}
		#endregion

		#region Public properties

		public string Title
		{
			get { return title; }
		}

		public ReadOnlyCollection<HomeAction> Actions
		{
			get { return actions; }
		}
		#endregion
	}
}
