using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Legacy list column: the property it shows, its general settings and the overrides of
	/// particular lists.
	/// </summary>
	public class DirectoryGridViewColumnElement : GridViewColumnBaseElement
	{
		[ConfigurationProperty("propertyName", IsRequired = true, IsKey = true)]
		public string PropertyName
		{
			get { return (string)this["propertyName"]; }
			set { this["propertyName"] = value; }
		}

		/// <summary>
		/// The column's share of the list width relative to the other columns; 0 leaves it to the list.
		/// </summary>
		[ConfigurationProperty("widthWeight", DefaultValue = 0)]
		public int WidthWeight
		{
			get { return (int)this["widthWeight"]; }
			set { this["widthWeight"] = value; }
		}

		[ConfigurationProperty("overrides")]
		public DirectoryGridViewColumnOverrideElementCollection Overrides
		{
			get { return (DirectoryGridViewColumnOverrideElementCollection)this["overrides"]; }
		}
	}
}
