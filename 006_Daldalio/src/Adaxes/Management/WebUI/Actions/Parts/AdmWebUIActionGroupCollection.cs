/*
 * Holds an ordered list of web interface action groups, with the same index-checked COM-style
 * access as the action collection. Its factory returns a new group that is not yet in the list,
 * and every group is reported as a child container after the base's own children.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	public class AdmWebUIActionGroupCollection : AdmWebUIConfigurationSettingsContainer, IAdmWebUIActionGroupCollection, IEnumerable
	{
		public IEnumerator GetEnumerator()
		{
			return container.GetEnumerator();
		}

		public int Count => container.Count;

		public void Add(IAdmWebUIActionGroup itemArg)
		{
			if (itemArg == null)
			{
				throw new ArgumentNullException("itemArg");
			}
			// Only AdmWebUIActionGroup instances pass this cast; other implementations throw
			// InvalidCastException.
			container.Add((AdmWebUIActionGroup)itemArg);
		}

		public void Clear()
		{
			container.Clear();
		}

		public IAdmWebUIActionGroup GetItem(int indexArg)
		{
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
			container.RemoveAt(indexArg);
		}

		/// <summary>
		/// The new group is not added; the caller passes it to Add.
		/// </summary>
		public IAdmWebUIActionGroup Create()
		{
			return new AdmWebUIActionGroup();
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			foreach (AdmWebUIActionGroup item in container)
			{
				children.Add(item);
			}
		}

		/// <summary>
		/// This untyped overload funnels into the typed Add. An object that is not an
		/// AdmWebUIActionGroup throws InvalidCastException before anything is added.
		/// </summary>
		public void Add(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			Add((IAdmWebUIActionGroup)(AdmWebUIActionGroup)item);
		}

		private readonly List<AdmWebUIActionGroup> container = new List<AdmWebUIActionGroup>();
	}
}
