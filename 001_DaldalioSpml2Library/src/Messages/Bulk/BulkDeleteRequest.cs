using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Messages.Search;

namespace Daldalio.Spml2Library.Messages.Bulk
{
	/// <summary>
	/// Used to perform delete operations on unspecified number of PSOs.
	/// The PSOs to be deleted should be obtained using the 
	/// request's constituent search query.
	/// </summary>	
	[XmlRoot(ElementName = "bulkDeleteRequest", Namespace = "urn:oasis:names:tc:SPML:2:0:bulk")]
	public class BulkDeleteRequest : Request
	{
		public const string ElementName = "bulkDeleteRequest";
		/// <summary>
		/// recursive is written and read by hand because a nullable bool cannot map to an
		/// XmlAttribute.
		/// </summary>
		private const string recursiveAttribute = "recursive";

		private SearchQuery query;
		private bool? recursive;

		public BulkDeleteRequest()
		{
		}

		public BulkDeleteRequest(SearchQuery query)
			: this(query, null)
		{
		}

		public BulkDeleteRequest(SearchQuery query, bool? recursive)
			: this(query, recursive, null, ExecutionMode.None)
		{
		}

		public BulkDeleteRequest(
			SearchQuery query, bool? recursive, string requestId, ExecutionMode executionMode)
			: base(requestId, executionMode)
		{
			this.Query = query;
			this.Recursive = recursive;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, this))
				return true;
			if (obj == null)
				return false;
			BulkDeleteRequest other = obj as BulkDeleteRequest;
			if (other == null)
				return false;

			if (!base.Equals(obj))
				return false;
			return object.Equals(this.Query, other.Query)
				&& this.Recursive == other.Recursive;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode()
				^ ((this.Query == null) ? 0 : this.Query.GetHashCode())
				^ this.Recursive.GetHashCode()
				^ -245463620;
		}

		/// <summary>
		/// Query to specify objects to be deleted
		/// </summary>
		[XmlElement(ElementName = "query", Namespace = "urn:oasis:names:tc:SPML:2:0:search")]
		public SearchQuery Query
		{
			get { return this.query; }
			set { this.query = value; }
		}

		/// <summary>
		/// How to treat the request if PSOs have child objects
		/// </summary>
		[XmlIgnore]
		public bool? Recursive
		{
			// Null means the attribute is absent; this is why the property carries XmlIgnore.
			get { return this.recursive; }
			set { this.recursive = value; }
		}

		/// <summary>
		/// Unrecognised attributes fall through to the base so extension attributes are kept.
		/// </summary>
		protected override void DeserializeExtraAttribute(XmlAttribute xmlAttribute)
		{
			if (xmlAttribute == null)
				throw new ArgumentNullException("xmlAttribute");

			// Accepts "1", "0", or "True" or "False" ignoring case and surrounding whitespace;
			// other text throws FormatException.
			if (StringComparer.Ordinal.Equals(xmlAttribute.Name, recursiveAttribute))
			{
				string value = xmlAttribute.Value.Trim();
				this.recursive = value == "1" ? true : value == "0" ? false : Convert.ToBoolean(
					value, CultureInfo.InvariantCulture);
			}
			else
				base.DeserializeExtraAttribute(xmlAttribute);
		}

		protected override void AddExtraAttributesForSerializing(
			System.Collections.Generic.IList<XmlAttribute> extraAttributes,
			XmlDocument xmlDocument)
		{
			if (extraAttributes == null)
				throw new ArgumentNullException("extraAttributes");
			if (xmlDocument == null)
				throw new ArgumentNullException("xmlDocument");

			// The base attributes are added first, so recursive follows them in the output.
			base.AddExtraAttributesForSerializing(extraAttributes, xmlDocument);

			if (this.recursive.HasValue)
			{
				XmlAttribute recursiveXmlAttr =
					xmlDocument.CreateAttribute(recursiveAttribute);
				// XmlConvert.ToString yields "true" or "false", which Convert.ToBoolean above reads
				// back.
				recursiveXmlAttr.Value = XmlConvert.ToString(this.recursive.Value);
				extraAttributes.Add(recursiveXmlAttr);
			}
		}
	}
}
