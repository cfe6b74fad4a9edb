/*
 * Adapts a SimpleCriteriaItem for XmlSerializer. Property, operator and value operator are written
 * as attributes and each value as a value element, and every setter writes straight through to the
 * wrapped item. Each value is stored as an ADS type code plus the text from that type's
 * serializer, so reading it back restores the typed object. The parameterless constructor, which
 * XmlSerializer needs, creates a fresh item, and GetItem returns that item after deserialization.
 */
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Directory.Criteria
{
	[XmlRoot(SimpleCriteriaItemXmlRoot)]
	public class SimpleCriteriaItemXmlModel : CriteriaItemXmlModelBase
	{
		public const string SimpleCriteriaItemXmlRoot = "simpleItem";
		readonly SimpleCriteriaItem item;
		public SimpleCriteriaItemXmlModel()
		{
			item = new SimpleCriteriaItem();
		}

		public SimpleCriteriaItemXmlModel(SimpleCriteriaItem item)
		{
			this.item = item;
		}

		[XmlAttribute("property")]
		public string Property
		{
			get
			{
				return item.Property;
			}
			set
			{
				item.Property = value;
			}
		}

		[XmlAttribute("operator")]
		public string Operator
		{
			get
			{
				return item.Operator;
			}
			set
			{
				item.Operator = value;
			}
		}

		[XmlElement("value")]
		public CriteriaValue[] Values
		{
			get
			{
				// A null or empty value list is written as no value elements instead of failing
				// inside Select.
				if (item.Values == null || item.Values.Count == 0)
				{
					return System.Array.Empty<CriteriaValue>();
				}
				else
				{
					return item.Values.Select(
						v =>
						{
							// The ADS type is chosen from each value's runtime object, and the
							// same type code is later used to pick the deserializer.
							AdsType adsType = AdsType.GetAdsType(v);
							return new CriteriaValue
							{
								AdsType = (int)adsType.Type,
								Value = adsType.Serialize(v)
							};
						}).ToArray();
				}
			}
			set
			{
				object[] values;
				if (value == null || value.Length == 0)
				{
					values = System.Array.Empty<object>();
				}
				else
				{
					values = value.Select(v => AdsType.GetAdsType(
						(Daldalio.Adaxes.Interop.Adsi.Cache.ADSTYPEENUM)v.AdsType).Deserialize(v.Value)).ToArray();
				}
				((IAdmSimpleCriteriaItem)item).Value = values;
			}
		}

		[XmlAttribute("valueLogicalOperator")]
		public int ValueLogicalOperator
		{
			get
			{
				// The logical operator is stored as its integer enum value and cast back unchanged
				// on read.
				return (int)item.ValueLogicalOperator;
			}
			set
			{
				item.ValueLogicalOperator = (LogicalOperator)value;
			}
		}

		public override CriteriaItem GetItem()
		{
			return item;
		}

		public class CriteriaValue
		{
			[XmlAttribute("type")]
			public int AdsType { get; set; }

			[XmlAttribute("data")]
			public string Value { get; set; }
		}
	}
}
