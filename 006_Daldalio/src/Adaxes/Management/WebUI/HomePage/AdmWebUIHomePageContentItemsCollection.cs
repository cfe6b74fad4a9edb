/*
 * Keeps an ordered list of home page content items behind a COM-style collection interface, with
 * index-checked access and a factory that builds one empty item per known content type. Stored
 * items join the settings container tree through AddChildContainers. ToItemHolders and
 * RestoreFromHolders convert the list to and from the holder wrappers whose attributes map each
 * item type to its XML element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents a collection of home page content items.
	/// </summary>
	public class AdmWebUIHomePageContentItemsCollection : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePageContentItemsCollection
	{
		/// <summary>
		/// Error code of the COM exception that GetItem and Remove raise when the index is out of
		/// range.
		/// </summary>
		private const int InvalidIndexErrorCode = unchecked((int)0x80005008);

		private readonly List<AdmWebUIHomePageContentItem> container
			= new List<AdmWebUIHomePageContentItem>();

		#region IAdmWebUIHomePageContentItemsCollection Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			return container.GetEnumerator();
		}

		public int Count
		{
			get
			{
				return container.Count;
			}
		}

		public void Add(IAdmWebUIHomePageContentItem itemArg)
		{
			if (itemArg == null)
			{
				throw new ArgumentNullException("itemArg");
			}

			// The cast requires an AdmWebUIHomePageContentItem subclass; any other implementation
			// of the interface throws InvalidCastException here.
			container.Add((AdmWebUIHomePageContentItem)itemArg);
		}

		public void Clear()
		{
			container.Clear();
		}

		public IAdmWebUIHomePageContentItem GetItem(int indexArg)
		{
			// Valid indexes run from 0 to Count - 1, so with 3 items both -1 and 3 raise the COM
			// exception before the list is touched.
			if (indexArg < 0 || indexArg >= container.Count)
			{
				throw new Daldalio.Adaxes.Adsi.ComExceptionBuilder(InvalidIndexErrorCode, null).CreateException();
			}

			return container[indexArg];
		}

		public void Remove(int indexArg)
		{
			if (indexArg < 0 || indexArg >= container.Count)
			{
				throw new Daldalio.Adaxes.Adsi.ComExceptionBuilder(InvalidIndexErrorCode, null).CreateException();
			}

			container.RemoveAt(indexArg);
		}

		/// <summary>
		/// Returns a new item with default settings without storing it; the caller must pass it to
		/// Add for it to appear in the collection.
		/// </summary>
		public IAdmWebUIHomePageContentItem Create(ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM typeArg)
		{
			switch (typeArg)
			{
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_ACTIVEDIRECTORY:
					return new AdmWebUIActiveDirectoryHomePageContentItem();
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_BUSINESSUNITS:
					return new AdmWebUIBusinessUnitsHomePageContentItem();
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_REPORT:
					return new AdmWebUIReportHomePageContentItem();
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MANAGEDDOMAINS:
					return new AdmWebUIManagedDomainsHomePageContentItem();
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYTEAM:
					return new AdmWebUIMyTeamHomePageContentItem();
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYDEPARTMENT:
					return new AdmWebUIMyDepartmentHomePageContentItem();
				case ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_MYMANAGEDOBJECTS:
					return new AdmWebUIMyManagedObjectsHomePageContentItem();
				default:
					throw new ArgumentOutOfRangeException("typeArg");
			}
		}
		#endregion

		/// <summary>
		/// Adds the child <see cref="AdmWebUIConfigurationSettingsContainer"/> objects to the specified collection.
		/// </summary>
		/// <param name="children">The collection of children objects.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="children"/> is a null reference.</exception>
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			
			base.AddChildContainers(children);

			// Items are appended after the base class's children, in list order.
			foreach (AdmWebUIHomePageContentItem item in container)
			{
				children.Add(item);
			}
		}

		internal AdmWebUIHomePageContentItemHolder[] ToItemHolders()
		{
			return container.Select(x => new AdmWebUIHomePageContentItemHolder(x)).ToArray();
		}

		internal void RestoreFromHolders(AdmWebUIHomePageContentItemHolder[] holders)
		{
			// Clearing first means a null array leaves the collection empty rather than unchanged.
			container.Clear();

			if (holders == null)
			{
				return;
			}

			foreach (var h in holders)
			{
				// Null holders and holders with no ContentItem are skipped, so 3 holders with one
				// empty restore 2 items.
				if (h != null && h.ContentItem != null)
				{
					container.Add(h.ContentItem);
				}
			}
		}
	}
}
