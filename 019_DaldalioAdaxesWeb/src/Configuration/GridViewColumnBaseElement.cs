using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Settings that a list column and its per-list override share.
	/// </summary>
	public abstract class GridViewColumnBaseElement : ConfigurationElement
	{
		[ConfigurationProperty("excluded", DefaultValue = false)]
		public bool Excluded
		{
			get { return (bool)this["excluded"]; }
			set { this["excluded"] = value; }
		}

		[ConfigurationProperty("visibleByDefault", DefaultValue = true)]
		public bool VisibleByDefault
		{
			get { return (bool)this["visibleByDefault"]; }
			set { this["visibleByDefault"] = value; }
		}

		[ConfigurationProperty("isSelective", DefaultValue = false)]
		public bool IsSelective
		{
			get { return (bool)this["isSelective"]; }
			set { this["isSelective"] = value; }
		}

		/// <summary>
		/// Relative width of the column; zero leaves the column's own width.
		/// </summary>
		[ConfigurationProperty("widthWeight", DefaultValue = 0)]
		public int WidthWeight
		{
			get { return (int)this["widthWeight"]; }
			set { this["widthWeight"] = value; }
		}

		/// <summary>
		/// Key of the global resource that holds the column title; empty leaves the column's own title.
		/// </summary>
		[ConfigurationProperty("titleResourceKey", IsRequired = false)]
		public string TitleResourceKey
		{
			get { return (string)this["titleResourceKey"]; }
			set { this["titleResourceKey"] = value; }
		}
	}
}
