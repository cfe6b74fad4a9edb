using System;
using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Represents an object type to icon name relation.
	/// </summary>
	public class ObjectTypeIconElement : ConfigurationElement
	{
		/// <summary>
		/// Gets or sets an icon type
		/// </summary>
		/// <value>The type of the icon.</value>
		[ConfigurationProperty("type", IsKey = true, IsRequired = true)]
		public ObjectTypeIconType Type
		{
			// The attribute text must name an ObjectTypeIconType value, or the element fails to
			// load.
			get { return (ObjectTypeIconType)this["type"]; }
			set { this["type"] = value; }
		}
		
		/// <summary>
		/// Gets or sets an icon name.
		/// </summary>
		/// <value>Name of an icon file.</value>
		[ConfigurationProperty("icon", IsRequired = true)]
		public string Icon
		{
			get { return (string)this["icon"]; }
			set { this["icon"] = value; }
		}		
	}
}
