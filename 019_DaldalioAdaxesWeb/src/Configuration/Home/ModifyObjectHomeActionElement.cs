#region Using directives

using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	/// <summary>
	/// ObjectType is required. The custom form view is consulted together with UseCustomFormView.
	/// </summary>
	public class ModifyObjectHomeActionElement : TargetObjectHomeActionElement {
		public override string ElementName { get { return "modifyObject"; } }

		/// <summary>
		/// Gets or sets a type of object to modify.
		/// </summary>
		/// <value>The object type.</value>
		[ConfigurationProperty("objectType", IsRequired = true)]
		public string ObjectType {
			get { return (string)this["objectType"]; }
			set { this["objectType"] = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use the custom form UI view instead of the default UI view.
		/// </summary>
		/// <value><c>true</c> to use the custom form UI view; otherwise, <c>false</c>.</value>
		[ConfigurationProperty("useCustomFormView")]
		public bool UseCustomFormView {
			get { return (bool)this["useCustomFormView"]; }
			set { this["useCustomFormView"] = value; }
		}

		/// <summary>
		/// Gets or sets the custom form view.
		/// </summary>
		/// <value>The custom form view.</value>
		[ConfigurationProperty("customFormView")]
		public DirectoryObjectFormViewElement CustomFormView {
			get { return (DirectoryObjectFormViewElement)this["customFormView"]; }
			set { this["customFormView"] = value; }
		}

		/// <summary>
		/// Gets the collection of predefined object attributes values.
		/// </summary>
		[ConfigurationProperty("values"), ConfigurationCollection(typeof(KeyValueConfigurationCollection))]
		public KeyValueConfigurationCollection Values {
			get { return (KeyValueConfigurationCollection)this["values"]; }
		}

		/// <summary>
		/// Builds the home page action this element describes, for the given request.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new ModifyObjectHomeAction(this, context);
		}
	}
}
