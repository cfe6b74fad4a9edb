using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Defines the configuration schema for the <see cref="DirectoryObjectFormViewControl"/>.
	/// </summary>
	public class DirectoryObjectFormViewControlElement : DirectoryObjectControlElement
	{
		/// <summary>
		/// Gets the element defining form view control settings.
		/// </summary>
		[ConfigurationProperty("formView")]
		public DirectoryObjectFormViewElement FormView
		{
			// Stored as the nested "formView" element, not as an attribute.
			get { return (DirectoryObjectFormViewElement)this["formView"]; }
			set { this["formView"] = value; }
		}
	}
}
