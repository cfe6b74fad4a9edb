using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Home;
using System.Configuration;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
	/// <summary>
	/// ViewObjectHomeAction configuration element.
	/// </summary>
	public class ViewObjectHomeActionElement: TargetObjectHomeActionElement
	{
		/// <summary>
		/// Gets the name of the element in configuration file.
		/// </summary>
		/// <value>The name of the element.</value>
		public override string ElementName
		{
			// This is the fixed name under which the view-object action is identified as an
			// element in configuration.
			get
			{
				return "viewObject";
			}
		}
		
		/// <summary>
		/// Each call builds a new ViewObjectHomeAction bound to this element and the given context.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
	    {
			return new ViewObjectHomeAction(this, context);
	    }

		/// <summary>
		/// Gets or sets the type of the object whose properties are to be displayed.
		/// </summary>
		/// <value>The type of the object.</value>
		[ConfigurationProperty("objectType", IsRequired = true)]
		public string ObjectType
		{
			get
			{
				return (string)base["objectType"];
			}
			set
			{
				base["objectType"] = value;
			}
		}

		/// <summary>
		/// Value indicating whether to use non-standard properties view.
		/// </summary>
		[ConfigurationProperty("useCustomDetailsView")]
		public bool UseCustomDetailsView
		{
			// No DefaultValue is declared, so an absent attribute reads as false, the default for
			// bool.
			get
			{
				return (bool)base["useCustomDetailsView"];
			}
			set
			{
				base["useCustomDetailsView"] = value;
			}
		}

		/// <summary>
		/// Gets or sets non-standard properties view configuration.
		/// </summary>
		[ConfigurationProperty("customDetailsView")]
		public DirectoryObjectDetailsViewElement CustomDetailsView
		{
			get
			{
				return (DirectoryObjectDetailsViewElement)base["customDetailsView"];
			}
			set
			{
				base["customDetailsView"] = value;
			}
		}
	}
}
