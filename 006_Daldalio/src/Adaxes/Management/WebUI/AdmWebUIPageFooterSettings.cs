using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;


namespace Daldalio.Adaxes.Management.WebUI
{
	#region AdmWebUIPageFooterSettings

	/// ------------------------------------------------------------------------
	/// <summary>
	/// Provides access to settings of the Adaxes management interface page footer, written in XML format.
	/// </summary>
	/// 
	/// <remarks>
	/// NOTE: <see cref="AdmWebUIPageFooterSettings"/> is an XML serializable class. The order
	/// of the fields or properties declaration determines the order of the corresponding
	/// items in an XML schema of the <see cref="AdmWebUIPageFooterSettings"/> class instances.
	/// If you refine the class declaration by inserting, removing or changing order of
	/// the fields or properties, please also check the XML schema file in 'ManagementInterface\WebUI\Resources'
	/// directory and update it according to the new changes.
	/// </remarks>
	/// ------------------------------------------------------------------------
	[XmlRoot("pageFooterSettings", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIPageFooterSettings
		: AdmWebUIConfigurationSettingsContainer
		, IAdmWebUIPageFooterSettings
	{
		#region Members

		/// <summary>
		/// Defaults to false, so the footer HTML is ignored until this is turned on.
		/// </summary>
		private bool customFooterEnabled;
		/// <summary>
		/// Stays null until set; a null value makes XmlSerializer leave out the customFooterHtml
		/// element.
		/// </summary>
		private string customFooterHtml;

		#endregion

		#region Properties

		/// ====================================================================
		/// <summary>
		/// Gets a value indicating whether the custom footer is displayed.
		/// </summary>
		/// <value>
		/// <b>True</b> if the custom footer is displayed, <b>false</b> otherwise.
		/// The default value is <b>false</b>.
		/// </value>
		///
		/// <seealso cref="P:Daldalio.Adaxes.Management.WebUI.AdmWebUIPageFooterSettings.CustomFooterHtml"/>
		/// ====================================================================
		[XmlAttribute("customFooterEnabled")]
		public bool CustomFooterEnabled
		{
			get
			{
				return customFooterEnabled;
			}
			set
			{
				customFooterEnabled = value;
			}
		}


		/// ====================================================================
		/// <summary>
		/// Gets a value indicating the 
		/// an HTML string representing 
		/// a content of the custom footer displayed in the Adaxes management
		/// interface.
		/// </summary>
		/// <value>
		/// The default value is <b>null</b>.
		/// </value>
		///
		/// <seealso cref="P:Daldalio.Adaxes.Management.WebUI.AdmWebUIPageFooterSettings.CustomFooterEnabled"/>
		/// ====================================================================
		[XmlElement("customFooterHtml", Namespace = AdaxesXml.NamespaceUri)]
		public string CustomFooterHtml
		{
			get
			{
				return customFooterHtml;
			}
			set
			{
				// Stored as given with no HTML checks; whatever is set here is what gets
				// serialized.
				customFooterHtml = value;
			}
		}

		#endregion
	}
	#endregion
}
