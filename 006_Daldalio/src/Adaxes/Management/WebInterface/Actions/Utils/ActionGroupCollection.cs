/*
 * Holds the ordered list of action groups, with clear, enumeration, and validated add, indexed get
 * and remove. Indexes outside the list throw a COM exception. Each group is added to the child
 * container list after the base class's children.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.Actions.Utils
{
	// ActionGroupCollection
	public class ActionGroupCollection : ConfigurationSettingsContainer, IEnumerable
	{
		public int Count
		{
			get { return container.Count; }
		}

		public void Add(ActionGroup itemArg)
		{
			if (itemArg == null)
			{
				throw new ArgumentNullException("itemArg");
			}
			container.Add(itemArg);
		}

		public void Clear()
		{
			container.Clear();
		}

		public ActionGroup GetItem(int indexArg)
		{
			// The index must be between 0 and Count - 1; an empty collection accepts no index.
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

		/// <summary>
		/// Returns a new group that is not stored in this collection; call Add to store it.
		/// </summary>
		public static ActionGroup Create()
		{
			return new ActionGroup();
		}

		/// <summary>
		/// This untyped overload casts to ActionGroup, so a non-null argument of another type
		/// throws InvalidCastException. Null is rejected before the cast.
		/// </summary>
		public void Add(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			Add((ActionGroup)item);
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);

			foreach (ActionGroup group in container)
			{
				children.Add(group);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return container.GetEnumerator();
		}

		private readonly List<ActionGroup> container = new List<ActionGroup>();
	}
}
