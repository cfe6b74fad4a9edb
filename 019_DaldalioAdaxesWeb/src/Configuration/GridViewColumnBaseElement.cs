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
	}
}
