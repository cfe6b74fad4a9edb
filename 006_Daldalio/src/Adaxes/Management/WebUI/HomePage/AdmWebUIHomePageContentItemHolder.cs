using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;
using System.Xml;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents the container for an exact
	/// <see cref="AdmWebUIHomePageContentItem"/> instance.
	/// </summary>
	public class AdmWebUIHomePageContentItemHolder
	{
		/// <summary>
		/// Can stay null when made with the default constructor and no element is read.
		/// </summary>
		private AdmWebUIHomePageContentItem contentItem;

		public AdmWebUIHomePageContentItemHolder()
		{
		}

		public AdmWebUIHomePageContentItemHolder(AdmWebUIHomePageContentItem contentItem)
		{
			if (contentItem == null)
			{
				throw new ArgumentNullException("contentItem");
			}
			
			this.contentItem = contentItem;
		}

		/// <summary>
		/// Gets the encapsulated <see cref="AdmWebUIHomePageContentItem"/> instance.
		/// </summary>
		[XmlIgnore]/* use concrete item types for serializtion (DSC-SF-429) */
		public AdmWebUIHomePageContentItem ContentItem
		{
			get
			{
				return contentItem;
			}
		}

		/// <summary>
		/// Gets or sets the encapsulated <see cref="AdmWebUIHomePageContentItem"/> instance,
		/// that belongs to Adaxes supported home page content item types.
		/// </summary>
		/// <value>
		/// An instance of one of the supported content items types.
		/// Null if the encapsulated <see cref="AdmWebUIHomePageContentItem"/>
		/// instance do not belong to only supported types.
		/// </value>
		/// <seealso cref="ContentItem"/>
		/// <seealso cref="UknownElements"/>
		[XmlElement("activeDirectoryItem", typeof(AdmWebUIActiveDirectoryHomePageContentItem))]
		[XmlElement("businessUnitsItem", typeof(AdmWebUIBusinessUnitsHomePageContentItem))]
		[XmlElement("reportItem", typeof(AdmWebUIReportHomePageContentItem))]
		[XmlElement("managedDomainItem", typeof(AdmWebUIManagedDomainsHomePageContentItem))]
		[XmlElement("myTeamItem", typeof(AdmWebUIMyTeamHomePageContentItem))]
		[XmlElement("myDepartmentItem", typeof(AdmWebUIMyDepartmentHomePageContentItem))]
		[XmlElement("myManagedObjectsItem", typeof(AdmWebUIMyManagedObjectsHomePageContentItem))]
		public AdmWebUIHomePageContentItem SupportedContentItem
		{
			// Unknown items return null here, so the serializer writes them through UknownElements
			// instead.
			get
			{
				if (contentItem is AdmWebUIUnknownHomePageContentItem)
				{
					return null;
				}

				return contentItem;
			}
			set
			{
				// A null value does not replace an item already set from UknownElements.
				if (value != null)
				{
					this.contentItem = value;
				}
			}
		}

		/// <summary>
		/// Checks if the <see cref="ContentItem"/> belongs to the unknown type.
		/// </summary>
		/// <value>
		/// An array with an unsupported element.
		/// </value>
		[XmlAnyElement]/* use ContentItem for serializtion (DSC-SF-441) */
		public XmlElement[] UknownElements
		{
			get
			{
				var unknownContentItem = contentItem as AdmWebUIUnknownHomePageContentItem;
				
				if (unknownContentItem == null)
				{
					return null;
				}
				
				// Writes the element exactly as it was read, so content types this code does not
				// know survive being saved again.
				return new XmlElement[] { unknownContentItem.XmlElement };
			}
			set
			{
				if (value != null && value.Length > 0)
				{
					// Only the first unknown element is kept; any others in the same holder are
					// dropped.
					contentItem = AdmWebUIUnknownHomePageContentItem.Create(value[0]);
				}
			}
		}
	}
}
