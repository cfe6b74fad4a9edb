/*
 * Describes one report entry: a required key, a type resolved from its name by
 * AdaxesTypeNameConverter, and a visibility flag defaulting to true.
 */
using System;
using System.ComponentModel;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	public class ReportElement : ConfigurationElement
	{
		[ConfigurationProperty("key", IsKey = true, IsRequired = true)]
		public string Key
		{
			get { return (string)this["key"]; }
			set { this["key"] = value; }
		}

		[ConfigurationProperty("type", IsKey = true)]
		[TypeConverter(typeof(AdaxesTypeNameConverter))]
		public Type Type
		{
			get { return (Type)this["type"]; }
			set { this["type"] = value; }
		}

		[ConfigurationProperty("visible", DefaultValue=true)]
		public bool Visible
		{
			get 
			{
				object value = this["visible"];
				// Treats a missing value as visible, matching the declared default of true.
				if (value == null)
				{
					return true;
				}
				return (bool)value;
			}
			set { this["visible"] = value; }
		}
	}
}
