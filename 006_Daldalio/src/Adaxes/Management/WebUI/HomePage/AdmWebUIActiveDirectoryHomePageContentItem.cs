using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// <para>
	/// Represents the Active Directory items configurator component
	/// of the Web UI Configuration Settings object.
	/// </para>
	/// <para>
	/// This class supplies the properties and methods for
	/// specifying the displayed items of this type and their respective order.
	/// </para>
	/// </summary>
	/// <seealso cref="IAdmWebUIConfigurationSettings.ContentItems"/>
	public class AdmWebUIActiveDirectoryHomePageContentItem : AdmWebUIHomePageContentItem, IAdmWebUIActiveDirectoryHomePageContentItem
	{
		/// <summary>
		/// Zero until set through the parameterized constructor, PageSize or deserialization; the
		/// default constructor leaves it at zero.
		/// </summary>
		private int pageSize;
		/// <summary>
		/// Never null: the ItemsInternal setter replaces a null value with a new empty collection,
		/// so Items and AddChildContainers can use it without checks.
		/// </summary>
		private AdmWebUIActiveDirectoryObjectItemsCollection items = new AdmWebUIActiveDirectoryObjectItemsCollection();

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIActiveDirectoryHomePageContentItem" />
		/// class.
		/// </summary>
		public AdmWebUIActiveDirectoryHomePageContentItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIActiveDirectoryHomePageContentItem"/>
		/// class using the specified parameters.
		/// </summary>
		/// <param name="enabled">
		/// Initial value for the <see cref="IAdmWebUIHomePageContentItem.Enabled"/> property.
		/// </param>
		/// <param name="title">
		/// Initial value for the <see cref="IAdmWebUIHomePageContentItem.Title"/> property.
		/// </param>
		/// <param name="pageSize">
		/// Initial value for the <see cref="PageSize"/> Property.
		/// </param>
		public AdmWebUIActiveDirectoryHomePageContentItem(bool enabled, string title, int pageSize)
			: base(enabled, title)
		{
			this.pageSize = pageSize;
		}

		/// <summary>
		/// Gets a collection of active directory items that should be displayed on a page.
		/// </summary>
		/// <value>
		/// The <see cref="IAdmWebUIActiveDirectoryObjectItem"/> collection object.
		/// </value>
		#pragma warning disable S1133
		[XmlIgnore]/* use ItemsInternal for serializtion or extended API for enclosing types (DSC-SF-442) */
		public IAdmWebUIActiveDirectoryObjectItemsCollection Items
		{
			// Returns the same instance that ItemsInternal serializes, so changes made through
			// Items are kept when the settings are saved.
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Gets or sets the number of subordinate items to output by server
		/// in a system appearance page.
		/// </summary>
		/// <value>
		/// The default page size.
		/// </value>
		/// <seealso cref="IAdmWebUIConfigurationSettings.ContentItems"/>
		/// <seealso cref="IAdmWebUIConfigurationSettings.HomePagePageSize"/>
		[XmlAttribute("pageSize")]
		public int PageSize
		{
			get { return pageSize; }
			set { pageSize = value; }
		}

		/// <summary>
		/// Fixed per class; the items collection's Create method makes this type for the
		/// ActiveDirectory content type.
		/// </summary>
		public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
		{
			get
			{
				return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENTTYPE_ACTIVEDIRECTORY;
			}
		}

		/// <summary>
		/// Adds the child <see cref="AdmWebUIConfigurationSettingsContainer"/> objects to the specified collection.
		/// </summary>
		/// <param name="children">The collection of children objects.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="children"/> is a null reference.</exception>
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			// Checked before calling base so a null list fails here with this class's parameter
			// name.
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			
			// Base children go in first, then the items collection, so the items come after
			// whatever the base adds.
			base.AddChildContainers(children);
			// The collection itself is added as one child, not each item in it.
			children.Add(items);
		}

		/// <summary>
		/// The serializer uses this property because Items is ignored; each entry is written as an
		/// "add" element inside "items".
		/// </summary>
		[XmlArray("items", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", typeof(AdmWebUIActiveDirectoryObjectItem))]
		public AdmWebUIActiveDirectoryObjectItemsCollection ItemsInternal
		{
			get
			{
				#pragma warning restore S1133
				return items;
			}
			set
			{
				// A missing or null "items" element gives an empty collection instead of null.
				items = value ?? new AdmWebUIActiveDirectoryObjectItemsCollection();
			}
		}
	}
}
