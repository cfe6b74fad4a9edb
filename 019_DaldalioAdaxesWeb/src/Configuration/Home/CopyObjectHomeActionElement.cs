using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Home;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
	/// <summary>
	/// CopyObjectHomeAction configuration element.
	/// </summary>
	public class CopyObjectHomeActionElement: TargetObjectHomeActionElement
	{
		/// <summary>
		/// Gets the name of the element in configuration file.
		/// </summary>
		/// <value>The name of the element.</value>
		public override string ElementName
		{
			get
			{
				// This is the fixed name under which the copy-object action is identified as an
				// element in configuration.
				return "copyObject";
			}
		}

		/// <summary>
		/// Each call builds a new CopyObjectHomeAction bound to this element and the given context.
		/// </summary>
		public override HomeAction CreateAction(IHttpContext context)
		{
			return new CopyObjectHomeAction(this, context);
		}

		/// <summary>
		/// Gets or sets the container selection information element.
		/// </summary>
		[ConfigurationProperty("targetContainerSelection")]
		public ContainerSelectionElement TargetContainerSelectionInfo
		{
			get
			{
				return (ContainerSelectionElement)base["targetContainerSelection"];
			}
			set
			{
				base["targetContainerSelection"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the object to be created.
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
		/// Value indicating whether to use non-standard creation form fields.
		/// </summary>
		[ConfigurationProperty("useCustomFormView")]
		public bool UseCustomFormView
		{
			// No DefaultValue is declared, so an absent attribute reads as false, the default for
			// bool.
			get
			{
				return (bool)base["useCustomFormView"];
			}
			set
			{
				base["useCustomFormView"] = value;
			}
		}

		/// <summary>
		/// Gets or sets non-standard properties view configuration.
		/// </summary>
		[ConfigurationProperty("customFormView")]
		public DirectoryObjectFormViewElement CustomFormView
		{
			get
			{
				return (DirectoryObjectFormViewElement)base["customFormView"];
			}
			set
			{
				base["customFormView"] = value;
			}
		}
		
		/// <summary>
		/// Gets the additional values of the object to be created.
		/// </summary>
		/// <value>The additional values.</value>
		[ConfigurationProperty("values")]
		[ConfigurationCollection(typeof(KeyValueConfigurationCollection))]
		public KeyValueConfigurationCollection Values
		{
			// There is no setter. Entries are changed in place on the collection the configuration
			// system creates for the "values" child element.
			get
			{
				return (KeyValueConfigurationCollection)base["values"];
			}
		}
	}
}
