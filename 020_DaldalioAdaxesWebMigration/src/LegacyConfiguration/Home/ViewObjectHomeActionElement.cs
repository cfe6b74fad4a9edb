#region Using directives

using System.Configuration;

using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

#endregion

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home {
	/// <summary>
	/// ObjectType is required. The custom details view applies together with UseCustomDetailsView.
	/// </summary>
	public class ViewObjectHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "viewObject"; } }

		/// <summary>
		/// Gets or sets a type of object to view.
		/// </summary>
		/// <value>The object type.</value>
		[ConfigurationProperty("objectType", IsRequired = true)]
		public string ObjectType {
			get { return (string)this["objectType"]; }
			set { this["objectType"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use the custom details UI view instead of the default UI view.
		/// </summary>
		/// <value><c>true</c> to use the custom details UI view; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("useCustomDetailsView")]
		public bool UseCustomDetailsView {
			get { return (bool)this["useCustomDetailsView"]; }
			set { this["useCustomDetailsView"] = value; }
		}

		/// <summary>
		/// Gets or sets the custom details view.
		/// </summary>
		/// <value>The custom details view.</value>
		[ConfigurationProperty("customDetailsView")]
		public DirectoryObjectDetailsViewElement CustomDetailsView {
			get { return (DirectoryObjectDetailsViewElement)this["customDetailsView"]; }
			set { this["customDetailsView"] = value; }
		}
	}
}
