using System;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Browsing;


namespace Daldalio.Adaxes.Management.WebUI
{
	#region AdmWebUIMouseoverPopupSettings

	/// ------------------------------------------------------------------------
	/// <summary>
	/// Provides access to mouse over popup settings written
	/// in XML format.
	/// </summary>
	/// 
	/// <remarks>
	/// NOTE: <see cref="AdmWebUIMouseoverPopupSettings"/> is an XML serializable class.
	/// The order of the fields or properties declaration determines the order of the corresponding items in an
	/// XML schema of the <see cref="AdmWebUIMouseoverPopupSettings"/> class instances. If you refine
	/// the class declaration by inserting, removing or changing order of the fields or properties, please also
	/// check the XML schema file in 'ManagementInterface\WebUI\Resources' directory and update it according to
	/// the new changes.
	/// </remarks>
	/// ------------------------------------------------------------------------
	[XmlRoot("searchSettings", Namespace = AdaxesXml.NamespaceUri)]
	public partial class AdmWebUIMouseoverPopupSettings
		: AdmWebUIConfigurationSettingsContainer
		, IAdmWebUIMouseoverPopupSettings
	{
		#region Members

		private bool enabled;
		/// <summary>
		/// Stays null until set; null and an empty array are kept apart here, but the public getter
		/// hides the difference.
		/// </summary>
		private AdmWebUIMouseoverPopupSettingsForObjectType[] settings;

		#endregion

		#region Constructor

		/// <summary>
		/// Lets the caller choose the initial Enabled value; the parameterless constructor leaves
		/// it false.
		/// </summary>
		public AdmWebUIMouseoverPopupSettings(bool enabled)
		{
			this.enabled = enabled;
		}

		/// <summary>
		/// Needed by XmlSerializer, which requires a public parameterless constructor; Enabled
		/// starts false here.
		/// </summary>
		public AdmWebUIMouseoverPopupSettings()
		{
		}

		#endregion

		#region Properties

		/// ====================================================================
		/// <summary>
		///  Gets a value indicating whether the mouse over popups are visible.
		/// </summary>
		/// <value>
		/// True if the mouse over popups should be shown, false otherwise.
		/// The default value is True.
		/// </value>
		/// ====================================================================
		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		/// ====================================================================
		/// <summary>
		/// Gets the mouse over popup settings.
		/// </summary>
		/// <value>
		/// The settings.
		/// </value>
		/// ====================================================================
		[XmlIgnore]
		public IAdmWebUIMouseoverPopupSettingsForObjectType[] Settings
		{
			// Returns a new array each call, so replacing elements in the result does not change
			// the stored settings.
			get { return CastToInterfaces(this.settings); }
			// Null elements are dropped on the way in, so the stored array holds only non-null
			// items.
			set { this.settings = CastToClasses(value); }
		}

		/// ====================================================================
		/// <summary>
		/// Casts an array of <see cref="IAdmWebUIMouseoverPopupSettingsForObjectType"/> interfaces
		/// to an array of <see cref="AdmWebUIMouseoverPopupSettingsForObjectType"/> classes.
		/// </summary>
		/// <param name="interfaces">Array of interfaces to cast to <see cref="AdmWebUIMouseoverPopupSettingsForObjectType"/> objects.</param>
		/// <returns>An array of <see cref="AdmWebUIMouseoverPopupSettingsForObjectType"/> class objects.</returns>
		/// ====================================================================
		private static AdmWebUIMouseoverPopupSettingsForObjectType[] CastToClasses(IAdmWebUIMouseoverPopupSettingsForObjectType[] interfaces)
		{
			if (interfaces == null)
			{
				return null;
			}

			// Every non-null item must be the concrete class; any other implementation makes Cast
			// throw InvalidCastException and the field stays unchanged.
			return interfaces.Where(item => (item != null)).Cast<AdmWebUIMouseoverPopupSettingsForObjectType>().ToArray();
		}

		/// ====================================================================
		/// <summary>
		/// Casts an array of <see cref="AdmWebUIMouseoverPopupSettingsForObjectType"/> classes
		/// to an array of <see cref="IAdmWebUIMouseoverPopupSettingsForObjectType"/> interfaces.
		/// </summary>
		/// <param name="classes">Array of <see cref="AdmWebUIMouseoverPopupSettingsForObjectType"/> object to cast to interfaces.</param>
		/// <returns>An array of <see cref="IAdmWebUIMouseoverPopupSettingsForObjectType"/> interface objects.</returns>
		/// ====================================================================
		private static IAdmWebUIMouseoverPopupSettingsForObjectType[] CastToInterfaces(AdmWebUIMouseoverPopupSettingsForObjectType[] classes)
		{
			if (classes == null)
			{
				// An empty array stands in for null so callers can enumerate without a null check.
				return new IAdmWebUIMouseoverPopupSettingsForObjectType[0];
			}

			return classes.Cast<IAdmWebUIMouseoverPopupSettingsForObjectType>().ToArray();
		}

		#endregion
	}

	#endregion

	#region Properties for serialization purpose

	partial class AdmWebUIMouseoverPopupSettings
	{
		/// ====================================================================
		/// <summary>
		/// Provides access to a mouse over popups settings.
		/// </summary>
		/// <value>
		/// An array of a mouse over popup type's settings.
		/// </value>
		/// ====================================================================
		[XmlArray("settings", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", typeof(AdmWebUIMouseoverPopupSettingsForObjectType))]
		public AdmWebUIMouseoverPopupSettingsForObjectType[] SettingsInternal
		{
			get
			{
				// Unlike Settings, this returns the stored array itself and may return null, which
				// makes the serializer omit the settings element.
				return this.settings;
			}
			set
			{
				// Stored as given, with no null filtering; null entries reach the array only
				// through this path.
				this.settings = value;
			}
		}
	}

	#endregion
}
