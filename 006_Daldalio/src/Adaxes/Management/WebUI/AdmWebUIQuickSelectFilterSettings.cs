using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;


namespace Daldalio.Adaxes.Management.WebUI
{
	#region AdmWebUIQuickSelectFilterSettings

	/// ------------------------------------------------------------------------
	/// <summary>
	/// Provides access to quick select and filter behavior settings.
	/// </summary>
	/// ------------------------------------------------------------------------
	[XmlRoot("quickSelectFilterSettings", Namespace = AdaxesXml.NamespaceUri)]
	public partial class AdmWebUIQuickSelectFilterSettings
		: AdmWebUIConfigurationSettingsContainer
		, IAdmWebUIQuickSelectFilterSettings
	{
		#region Fields

		/// <summary>
		/// Keyed by item ID, so each ID holds at most one select item; filter items are kept in a
		/// separate map.
		/// </summary>
		private Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem>
			selectItems = new Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem>();

		private Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem>
			filterItems = new Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem>();

		#endregion

		#region Implementation of IAdmWebUIQuickSelectFilterSettings

		/// ====================================================================
		/// <inheritdoc cref="IAdmWebUIQuickSelectFilterSettings.GetSelectItem"/>
		/// <remarks>
		/// The call is locale- and security- neutral.
		/// </remarks>
		///
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.SetSelectItem(IAdmWebUIQuickSelectFilterItem)"/>
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.ResetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// ====================================================================
		public IAdmWebUIQuickSelectFilterItem GetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg)
		{
			// Returns the stored instance, not a copy, so changes made to the result change these
			// settings.
			return GetItem(itemIdArg, selectItems);
		}

		/// ====================================================================
		/// <inheritdoc cref="IAdmWebUIQuickSelectFilterSettings.SetSelectItem"/>
		/// <remarks>
		/// It will create a copy of the supplied item and add it to the internal action-to-item storage.
		/// The call is locale- and security- neutral.
		/// </remarks>
		///
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.GetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.ResetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// ====================================================================
		public void SetSelectItem(IAdmWebUIQuickSelectFilterItem itemArg)
		{
			if (itemArg == null)
			{
				throw new ArgumentNullException("itemArg");
			}

			SetItem(itemArg, selectItems);
		}

		/// ====================================================================
		/// <inheritdoc cref="IAdmWebUIQuickSelectFilterSettings.ResetSelectItem"/>
		/// <remarks>
		/// The call is locale- and security- neutral.
		/// </remarks>
		///
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.GetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.SetSelectItem(IAdmWebUIQuickSelectFilterItem)"/>
		/// ====================================================================
		public void ResetSelectItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg)
		{
			// Removing an ID that is not present does nothing and does not throw.
			selectItems.Remove(itemIdArg);
		}

		/// ====================================================================
		/// <inheritdoc cref="IAdmWebUIQuickSelectFilterSettings.GetFilterItem"/>
		/// <remarks>
		/// The call is locale- and security- neutral.
		/// </remarks>
		///
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.SetFilterItem(IAdmWebUIQuickSelectFilterItem)"/>
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.ResetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// ====================================================================
		public IAdmWebUIQuickSelectFilterItem GetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg)
		{
			// Returns the stored instance; an ID with no item gives null.
			return GetItem(itemIdArg, filterItems);
		}

		/// ====================================================================
		/// <inheritdoc cref="IAdmWebUIQuickSelectFilterSettings.SetFilterItem"/>
		/// <remarks>
		/// It will create a copy of the supplied item and add it to the internal action-to-item storage.
		/// The call is locale- and security- neutral.
		/// </remarks>
		///
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.GetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.ResetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// ====================================================================
		public void SetFilterItem(IAdmWebUIQuickSelectFilterItem itemArg)
		{
			if (itemArg == null)
			{
				throw new ArgumentNullException("itemArg");
			}

			SetItem(itemArg, filterItems);
		}

		/// ====================================================================
		/// <inheritdoc cref="IAdmWebUIQuickSelectFilterSettings.ResetFilterItem"/>
		/// <remarks>
		/// The call is locale- and security- neutral.
		/// </remarks>
		///
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.GetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM)"/>
		/// <seealso cref="M:Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing.IAdmWebUIQuickSelectFilterSettings.SetFilterItem(IAdmWebUIQuickSelectFilterItem)"/>
		/// ====================================================================
		public void ResetFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemIdArg)
		{
			// Removing an absent ID does nothing.
			filterItems.Remove(itemIdArg);
		}

		#endregion

		#region Private

		/// ====================================================================
		/// <summary>
		/// Try retrieve <see cref="IAdmWebUIQuickSelectFilterItem"/> of provided item id.
		/// </summary>
		/// <param name="itemId">An ID of item to retrieve.</param>
		/// <param name="items">Collection of actions to items.</param>
		/// <returns>Returns <see cref="IAdmWebUIQuickSelectFilterItem"/> of provided item id.</returns>
		/// ====================================================================
		private static AdmWebUIQuickSelectFilterItem GetItem(
			ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemId,
			Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem> items)
		{
			AdmWebUIQuickSelectFilterItem item;
			if (items.TryGetValue(itemId, out item))
			{
				return item;
			}

			// Null means no item is stored for this ID.
			return null;
		}

		/// ====================================================================
		/// <summary>
		/// Add the <see cref="IAdmWebUIQuickSelectFilterItem"/> to items collection.
		/// </summary>
		/// <param name="itemToAdd">Item which will be added to items collection.</param>
		/// <param name="items">Collection of actions to items.</param>
		/// ====================================================================
		private static void SetItem(
			IAdmWebUIQuickSelectFilterItem itemToAdd,
			Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem> items)
		{
			// A copy is stored, so later changes to the caller's object do not show up here.
			// Setting the same ID again replaces the earlier item.
			items[itemToAdd.ItemId] = new AdmWebUIQuickSelectFilterItem(itemToAdd);
		}

		/// ====================================================================
		/// <summary>
		/// Converts dictionary to an array XML serializable objects.
		/// </summary>
		/// <param name="items">Dictionary of items.</param>
		/// <returns>An array of serializable objects.</returns>
		/// ====================================================================
		private static AdmWebUIQuickSelectFilterItem[] ConvertToArray(Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem> items)
		{
			// Null rather than an empty array, so an empty map makes the serializer leave out the
			// array element.
			if (items.Count == 0)
			{
				return null;
			}

			AdmWebUIQuickSelectFilterItem[] ret = new AdmWebUIQuickSelectFilterItem[items.Count];

			// Array order follows the dictionary's enumeration order, which is not guaranteed to
			// match the order the items were added.
			items.Values.CopyTo(ret, 0);
			return ret;
		}

		/// ====================================================================
		/// <summary>
		/// Converts an array of serializable objects to the dictionary.
		/// </summary>
		/// <param name="items">Dictionary to fill with items.</param>
		/// <param name="arrayValue">Array of items to fill dictionary with.</param>
		/// ====================================================================
		private static void ConvertFromArray(
			Dictionary<ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM, AdmWebUIQuickSelectFilterItem> items,
			AdmWebUIQuickSelectFilterItem[] arrayValue)
		{
			// Clearing first makes this a full replace: items not in the new array are dropped,
			// and a null array empties the map.
			items.Clear();
			if (arrayValue == null)
			{
				return;
			}

			foreach (AdmWebUIQuickSelectFilterItem item in arrayValue)
			{
				// Null entries are skipped, and for a repeated ID the first one wins. For example,
				// entries with IDs A, B, A keep only the first A. Items are stored as given, not
				// copied.
				if ((item != null) && !items.ContainsKey(item.ItemId))
				{
					items.Add(item.ItemId, item);
				}
			}
		}

		#endregion
	}

	#endregion

	#region Properties for serialization

	public partial class AdmWebUIQuickSelectFilterSettings
	{
		/// ====================================================================
		/// <summary>
		/// Gets or sets an array of "select" items.
		/// </summary>
		/// ====================================================================
		[XmlArray("selectItems", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIQuickSelectFilterItem[] SelectItems
		{
			get
			{
				// Builds a new array each time, so changing that array does not change the stored
				// items. Its elements are the stored instances, though.
				return ConvertToArray(selectItems);
			}
			set
			{
				// Any existing select items are replaced entirely by the incoming array.
				ConvertFromArray(selectItems, value);
			}
		}



		/// ====================================================================
		/// <summary>
		/// Gets or sets an array of "filter" items.
		/// </summary>
		/// ====================================================================
		[XmlArray("filterItems", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIQuickSelectFilterItem[] FilterItems
		{
			get
			{
				return ConvertToArray(filterItems);
			}
			set
			{
				// Any existing filter items are replaced entirely by the incoming array.
				ConvertFromArray(filterItems, value);
			}
		}
	}

	#endregion
}
