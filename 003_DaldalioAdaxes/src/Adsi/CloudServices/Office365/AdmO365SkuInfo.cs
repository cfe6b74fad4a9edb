namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	using System.Globalization;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	using Interop.Adsi.CloudServices.Office365;

	using Resources;

	using Daldalio.Adaxes.Utils;


	/// <summary>
	/// Represents an Office 365 service package (in other words sku) that could be assigned to a user account.
	/// </summary>
	[XmlSchemaProvider("GetSchema")]
	[System.Serializable]
	internal class AdmO365SkuInfo : IAdmO365SkuInfo, IXmlSerializable
	{
		#region XML constants
		private const string XsdTypeName = "O365SkuInfo";

		private const string SkuIdAttr = "skuId";
		private const string AccountSkuIdAttr = "accountSkuId";
		private const string SkuPartNumberAttr = "skuPartNumber";
		private const string TotalUnitsAttr = "totalUnits";
		private const string ConsumedUnitsAttr = "consumedUnits";
		private const string DisplayNameAttr = "displayName";
		private const string IsUnavailableAttr = "isUnavailable";
		#endregion


		private System.Guid skuId;
		private string accountSkuId;
		private string skuPartNumber;
		private int totalUnits;
		private int consumedUnits;
		private string displayName;
		private bool isUnavailable;


		/// <summary>
		/// Creates instance of <see cref="AdmO365SkuInfo"/> class and initializes all properties with specified values.
		/// </summary>
		/// <param name="skuId">The tenant-specific unique identifier of a product sku.</param>
		/// <param name="accountSkuId">
		/// The string parameter with a combination of the tenant ID and the product sku. This string is not being
		/// returned by Microsoft Graph because the user does not have the ability to update this field. 
		/// </param>
		/// <param name="skuPartNumber">The product name.</param>
		/// <param name="totalUnits">The total number of units of the subscribed product.</param>
		/// <param name="consumedUnits">The total number of units assigned from the license subscription.</param>
		/// <param name="displayName">The friendly name of the product sku.</param>
		public AdmO365SkuInfo(System.Guid skuId, string accountSkuId, string skuPartNumber, int totalUnits, int consumedUnits, string displayName)
		{
			this.skuId = skuId;
			this.accountSkuId = accountSkuId;
			this.skuPartNumber = skuPartNumber;
			this.totalUnits = totalUnits;
			this.consumedUnits = consumedUnits;
			this.displayName = displayName;
		}


		/// <summary>
		/// Creates a shallow copy of specified object.
		/// </summary>
		/// <param name="prototype">Prototype object.</param>
		public AdmO365SkuInfo(IAdmO365SkuInfo prototype)
		{
			// Throws when the prototype's SkuId is null or not a valid Guid string, and a null
			// prototype fails with a null reference error.
			this.skuId = new System.Guid(prototype.SkuId);
			this.accountSkuId = prototype.AccountSkuId;
			this.skuPartNumber = prototype.SkuPartNumber;
			this.totalUnits = prototype.TotalUnits;
			this.consumedUnits = prototype.ConsumedUnits;
			// The unavailable flag is copied as well, so the copy reports the same availability.
			this.displayName = prototype.DisplayName;
			this.isUnavailable = prototype.IsUnavailable;
		}


		/// <summary>
		/// Creates instance of this class.
		/// </summary>
		public AdmO365SkuInfo()
		{
		}


		/// <summary>
		/// Gets the tenant-specific unique identifier of a product sku.
		/// </summary>
		public string SkuId
		{
			get
			{
				// An empty format string gives the default "D" form, for example
				// 0749e6eb-13ad-492f-b0ad-0779ad8e7a7e, independent of the current culture.
				return skuId.ToString(string.Empty, CultureInfo.InvariantCulture);
			}
		}


		/// <summary>
		/// Gets a tenant-specific unique identifier of a product sku.
		/// </summary>
		/// <remarks>
		/// This string is not being returned by Microsoft Graph because the user does not have the ability
		/// to update this field. 
		/// </remarks>
		public string AccountSkuId
		{
			get
			{
				return accountSkuId;
			}
		}

		
		/// <summary>
		/// The product name.
		/// </summary>
		public string SkuPartNumber
		{
			get
			{
				return skuPartNumber;
			}
		}

		
		/// <summary>
		/// Gets the total number of units of the subscribed product.
		/// </summary>
		public int TotalUnits
		{
			get
			{
				return totalUnits;
			}
		}

		
		/// <summary>
		/// Gets total number of units assigned from the license subscription.
		/// </summary>
		public int ConsumedUnits
		{
			get
			{
				return consumedUnits;
			}
		}

		
		/// <summary>
		/// Gets the friendly name of the product SKU.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}


		/// <summary>
		/// <para>When this is`true` than user account has this sku information but the sku (in the terms of Microsoft)
		/// can not be found within the directory. In this case, an instance of this object was not initialized with
		/// details from directory, but created by user code and most likely represents a sku with many units
		/// (see <see cref="AdmO365SkuInfo.TotalUnits"/> property).</para>
		/// <para>When this value is `false`, then `accountSku` object class of whole directory currently has important
		/// element of subscribed license package (or, in other words with "sku") and this instance of object is 
		/// initialized with sku details from the directory.</para>
		/// </summary>
		public bool IsUnavailable
		{
			get
			{
				return isUnavailable;
			}
		}


		/// <summary>
		/// Gets <see cref="XmlSchemaProvider"/> for this type.
		/// </summary>
		/// <param name="schemas">XML schemas</param>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new System.ArgumentNullException(nameof(schemas));

			// The type name returned below must exist in the added core schema, since the
			// serializer resolves it there.
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(XsdTypeName, "http://vendor.example/adaxes");
		}


		/// <summary>
		/// Returns <see langword="null"/>; the schema is provided by the static <c>GetSchema</c> method.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}


		/// <summary>
		/// Generates the object from its XML representation.
		/// </summary>
		/// <param name="reader">The <see cref="XmlReader"/> stream used for reading XML.</param>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new System.ArgumentNullException(nameof(reader));

			// The reader must be positioned on the element itself because all values are read as
			// attributes of it; the reader is then advanced past the element.
			if (reader.NodeType != XmlNodeType.Element)
				throw new System.ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");

			// Every attribute is read as optional, which pairs with WriteXml omitting default
			// values: a missing attribute must read back as the default.
			this.skuId = XmlSerializationHelper.ReadGuidAttribute(reader, SkuIdAttr, null, false);
			this.accountSkuId = XmlSerializationHelper.ReadStringAttribute(reader, AccountSkuIdAttr, null, false);
			this.skuPartNumber = XmlSerializationHelper.ReadStringAttribute(reader, SkuPartNumberAttr, null, false);
			this.totalUnits = XmlSerializationHelper.ReadIntAttribute(reader, TotalUnitsAttr, null, false);
			this.consumedUnits = XmlSerializationHelper.ReadIntAttribute(reader, ConsumedUnitsAttr, null, false);
			this.displayName = XmlSerializationHelper.ReadStringAttribute(reader, DisplayNameAttr, null, false);
			this.isUnavailable = XmlSerializationHelper.ReadBoolAttribute(reader, IsUnavailableAttr, null, false);

			reader.MoveToElement();
			reader.Skip();
		}


		/// <summary>
		/// Converts the object into an XML representation.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> stream used for writing XML.</param>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new System.ArgumentNullException(nameof(writer));

			// Default values (empty Guid, null or empty strings, zero units, false) are not
			// written, so an absent attribute stands for the default and an empty string reads
			// back as whatever the helper returns for a missing attribute.
			if (this.skuId != System.Guid.Empty)
				XmlSerializationHelper.WriteGuidAttribute(writer, SkuIdAttr, null, this.skuId);

			if (!string.IsNullOrEmpty(accountSkuId))
				writer.WriteAttributeString(AccountSkuIdAttr, null, this.accountSkuId);

			if (!string.IsNullOrEmpty(skuPartNumber))
				writer.WriteAttributeString(SkuPartNumberAttr, null, this.skuPartNumber);

			// A real count of zero is omitted too, so it round-trips only if a missing attribute
			// reads as zero.
			if (this.totalUnits != 0)
				XmlSerializationHelper.WriteIntAttribute(writer, TotalUnitsAttr, null, this.totalUnits);
	
			if (this.consumedUnits != 0)
				XmlSerializationHelper.WriteIntAttribute(writer, ConsumedUnitsAttr, null, this.consumedUnits);

			if (!string.IsNullOrEmpty(displayName))
				writer.WriteAttributeString(DisplayNameAttr, null, this.displayName);

			if (this.isUnavailable)
				XmlSerializationHelper.WriteBoolAttribute(writer, IsUnavailableAttr, null, this.isUnavailable);
		}


		/// <summary>
		/// Determines whether the specified object is equal to the current instance.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
		/// </returns>
		/// <param name="obj">
		/// The object to compare with the current instance.
		/// </param>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			AdmO365SkuInfo skuInfo = obj as AdmO365SkuInfo;
			if (skuInfo == null)
				return false;

			// Strings compare ordinally and case-sensitively here, unlike service names, so part
			// numbers differing only in case are different skus.
			bool isEquals =	this.skuId.Equals(skuInfo.skuId) &&
							string.Equals(this.accountSkuId, skuInfo.accountSkuId, System.StringComparison.Ordinal) &&
							string.Equals(this.skuPartNumber, skuInfo.skuPartNumber, System.StringComparison.Ordinal) &&
							this.totalUnits == skuInfo.totalUnits &&
							this.consumedUnits == skuInfo.consumedUnits &&
							string.Equals(this.displayName, skuInfo.displayName, System.StringComparison.Ordinal) &&
							this.isUnavailable == skuInfo.IsUnavailable;

			return isEquals;
		}


		/// <summary>
		/// Serves as a hash function for the current instance.
		/// </summary>
		/// <returns>
		/// A hash code for current instance.
		/// </returns>
		public override int GetHashCode()
		{
			int hash = this.skuId.GetHashCode();

			hash = (hash * 397) ^ (this.accountSkuId != null ? this.accountSkuId.GetHashCode() : 0);
			hash = (hash * 397) ^ (this.skuPartNumber != null ? this.skuPartNumber.GetHashCode() : 0);
			// Integer fields are mixed in directly; overflow from the multiplications wraps
			// silently in the default unchecked context.
			hash = (hash * 397) ^ this.totalUnits;
			hash = (hash * 397) ^ this.consumedUnits;
			hash = (hash * 397) ^ (this.displayName != null ? this.displayName.GetHashCode() : 0);
			hash = (hash * 397) ^ this.isUnavailable.GetHashCode();

			return hash;
		}


		/// <summary>
		/// An unavailable sku has an empty Guid and zero units, so none of those attributes are
		/// written to XML; the part number must be non-empty or the display name lookup throws.
		/// </summary>
		public static AdmO365SkuInfo CreateUnavailableSkuInfo(string skuPartNumber)
		{
			var skuInfo = new AdmO365SkuInfo(System.Guid.Empty, null, skuPartNumber, 0, 0, ServiceDisplayNameProvider.GetServicePlanDisplayName(skuPartNumber));
			skuInfo.isUnavailable = true;
			return skuInfo;
		}
	}
}
