using Daldalio.Adaxes.Management.WebInterface;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

using Daldalio.Adaxes.Adsi;

using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Base = Daldalio.Adaxes.Management.WebUI.Base;
using HomePage = Daldalio.Adaxes.Management.WebUI.HomePage;
using InteropBase = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using InteropHomePage = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;

namespace Daldalio.Adaxes.Management.WebUI
{
	/// <summary>Basic XML container class for Adaxes WebUI Configuration settings. </summary>
	/// <remarks>
	/// Used for storing and xml serialization of the settings of Adaxes WebUI.<br /> 
	/// Couldn't be used for other purposes, like building a WebUI Configuration with C#.<br />
	/// </remarks>	
	public abstract class AdmWebUIConfigurationSettingsContainer : MarshalByRefObject
	{
		/// <summary>
		/// Stores unknown elements for open search
		/// </summary>
		private XmlElement[] unknownElements;
		
		/// <summary>
		/// Stores unknown attributes for open search
		/// </summary>
		private XmlAttribute[] unknownAttributes;

		/// <summary>
		/// Gets or sets the xml doc elements, which are unknown at the time of serialization or deserialization
		/// WARNING: the concreate class that inherit this method must have an xmlserialization.xmlelement property
		/// for the serializer to scan this method.
		/// </summary>
		/// <value>The xml doc elements, which are unknown at the time of serialization or deserialization.</value>
		[XmlAnyElement]
		public XmlElement[] UnknownElements // for xml serializer only
		{
			get { return unknownElements; }
			set { unknownElements = value; }
		}
		
		/// <summary>
		/// Gets or sets the xml doc attributes, which are unknown the time of serialization or deserialization
		/// WARNING: the concreate class that inherit this method must have an xmlserialization.xmlelement property
		/// for the serializer to scan this method.
		/// </summary>
		/// <value>The xml doc attributes, which are unknown the time ofserialization or deserialization.</value>
		[XmlAnyAttribute]
		public XmlAttribute[] UnknownAttributes // for xml serializer only
		{
			get { return unknownAttributes; }
			set { unknownAttributes = value; }
		}

		/// <summary>
		/// Should be redefined by the containers having children that require processing 
		/// during pre-serialization and post-serialization.
		/// </summary>
		/// <param name="children">List of child containers.</param>
		protected virtual void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{}

		/// <summary>
		/// Converts a reference to a configuration object into a reference serializable to xml.
		/// The object reference will not reference anything after the object is deserialized.
		/// Therefore, references converted with this method should be restored after the object deserialization.
		/// References that belong to objects in the active directory container for new configuration's storage
		/// will be converted into references to configuration objects containig configuration identifier for later restoration.
		/// </summary>
		/// <param name="objRef">Object reference to convert. Can be null.</param>
		/// <returns>The object reference converted for xml serialization. Can be null if <paramref name="objRef"/>
		/// is null</returns>
		protected static AdmObjectReference PrepareConfigObjectReferenceToSerialization(AdmObjectReference objRef)
		{
			if (objRef == null)
			{
				return null;
			}
			// A reference that has a template is returned unchanged and is not rebound.
			if (!String.IsNullOrEmpty(objRef.Template))
			{
				return objRef;
			}
			// Any failure to bind or to read the configuration id is swallowed, and the original
			// reference is serialized as it came in.
			try
			{
				// Only these attributes are requested when binding, because only the class, GUID
				// and configuration id are needed to build a GUID-based reference.
				string[] includedAttrs = { "objectClass", "objectGuid", "adm-ObjectID", };
				IAdmObject confObj = AdmObjectBinder.BindToObject(AdmObjectReference.ToAdsPath(objRef), null, false, includedAttrs);
				Guid confObjId = AdsiHelper.GetConfigObjectId(confObj, true);
				// The result holds only the configuration id, so it points at nothing until
				// ConvertConfigObjectReferenceAfterSerialization resolves it again.
				return AdmObjectReference.CreateFromGuid(confObjId);
			}
			catch (Exception)
			{
			}
			return objRef;
		}

		/// <summary>
		/// Converts references to configuration objects serialized to xml into references for the current configuration.
		/// The object reference should be created with <see cref="PrepareConfigObjectReferenceToSerialization"/> method
		/// before serialization. 
		/// </summary>
		/// <param name="objRef">Object reference serializable to xml to convert. Can be null.</param>
		/// <param name="objectCategory">Object category applied when searching for configuration by id.</param>
		/// <param name="wellKnownContainerAlias">The alias of the well known container where the search should be performed.
		/// Could be null or empty this case the search area will be the entire domain rather than a concreate container.</param>
		/// <returns>The object Reference for the current configuration. Can be null if <paramref name="objRef"/> is null.</returns>
		protected static AdmObjectReference ConvertConfigObjectReferenceAfterSerialization(AdmObjectReference objRef,
			string objectCategory, string wellKnownContainerAlias)
		{
			// already converted or can't be converted
			if (objRef == null || !String.IsNullOrEmpty(objRef.Template))
			{
				return objRef;
			}
			// Only references that carry a GUID can be resolved; any other reference is returned
			// as it came in.
			string objGuid = objRef.ObjectGuid;
			if (!String.IsNullOrEmpty(objGuid))
			{
				try
				{
					// Throws if the GUID string is malformed or if no configuration object with
					// that id is found; either way the catch returns the reference unchanged.
					var config = AdsiHelper.FindConfigObjectById(new Guid(objGuid), objectCategory,
						wellKnownContainerAlias);
					// The restored reference is built from the DN of the object that was found.
					return AdmObjectReference.CreateFromDN(config.AdsPath.DN);
				}
				catch (Exception)
				{
				}
			}
			return objRef;
		}

		/// <summary>
		/// Should be called before xml serialization.
		/// Only objects inherited from this class should call this method.
		/// Non-objects should implement <see cref="BeforeSerialization"/> method.
		/// </summary>
		/// <param name="context">The context that allows to store data specific for
		/// serialization.</param>
		internal virtual void BeforeSerialization(IBeforeSerializationContext context)
		{
			// Walks only the containers that AddChildContainers registers; a nested container that
			// is left out is skipped and its references are not prepared.
			foreach (AdmWebUIConfigurationSettingsContainer child in GetChildContainers())
			{
				child.BeforeSerialization(context);
			}
		}

		/// <summary>
		/// Should be called after xml deserialization.
		/// Only objects inherited from this class should call this method.
		/// Non-objects should implement <see cref="AfterDeserialization"/> method.
		/// </summary>
		/// <param name="context">The context that allows to store data specific for
		/// serialization.</param>
		internal virtual void AfterDeserialization(IAfterDeserializationContext context)
		{
			// Mirrors BeforeSerialization over the same child list, so both passes reach the same
			// children.
			foreach (AdmWebUIConfigurationSettingsContainer child in GetChildContainers())
			{
				child.AfterDeserialization(context);
			}
		}

		/// <summary>
		/// Gets the list of child containers.
		/// </summary>
		private IList<AdmWebUIConfigurationSettingsContainer> GetChildContainers()
		{
			// A new list is built on every call, so the children always reflect the current field
			// values, including ones the XML setters replaced.
			IList<AdmWebUIConfigurationSettingsContainer> children = new List<AdmWebUIConfigurationSettingsContainer>();
			AddChildContainers(children);
			return children;
		}
	}

	/// <summary>
	/// Class that stores information about design colors settings that are used
	/// to build the UI colors for users interacting with WebUI.
	/// </summary>
	[XmlRoot("colorsSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIDesignColorsSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIDesignColorsSettings
	{

		private int accent1Color;
		private int accent2Color;
		private int actionButtonsColor;
		private int panesBackgroundColor;
		private int panesBorderColor;
		private int selectedItemBackgroundColor;
		private int selectedItemBorderColor;
		private int errorsAndAlertsColor;

		/// <summary>Gets or sets the accent1 color.</summary>
		[XmlAttribute("accent1Color")]
		public int Accent1Color
		{
			get { return accent1Color; }
			set { accent1Color = value; }
		}

		/// <summary>Gets or sets the accent2 color.</summary>
		[XmlAttribute("accent2Color")]
		public int Accent2Color
		{
			get { return accent2Color; }
			set { accent2Color = value; }
		}

		/// <summary>Gets or sets the action buttons color.</summary>
		[XmlAttribute("actionButtonsColor")]
		public int ActionButtonsColor
		{
			get { return actionButtonsColor; }
			set { actionButtonsColor = value; }
		}

		/// <summary>Gets or sets the panes background color.</summary>
		[XmlAttribute("panesBackgroundColor")]
		public int PanesBackgroundColor
		{
			get { return panesBackgroundColor; }
			set { panesBackgroundColor = value; }
		}

		/// <summary>Gets or sets the panes border color.</summary>
		[XmlAttribute("panesBorderColor")]
		public int PanesBorderColor
		{
			get { return panesBorderColor; }
			set { panesBorderColor = value; }
		}

		/// <summary>Gets or sets the selected item background color.</summary>
		[XmlAttribute("selectedItemBackgroundColor")]
		public int SelectedItemBackgroundColor
		{
			get { return selectedItemBackgroundColor; }
			set { selectedItemBackgroundColor = value; }
		}

		/// <summary>Gets or sets the selected item border color.</summary>
		[XmlAttribute("selectedItemBorderColor")]
		public int SelectedItemBorderColor
		{
			get { return selectedItemBorderColor; }
			set { selectedItemBorderColor = value; }
		}

		/// <summary>Gets or sets the errors and alerts color.</summary>
		[XmlAttribute("errorsAndAlertsColor")]
		public int ErrorsAndAlertsColor
		{
			get { return errorsAndAlertsColor; }
			set { errorsAndAlertsColor = value; }
		}

	}

	/// <summary>
	/// Class that stores information about favicon image for Adaxes Web User Interface.
	/// </summary>
	[XmlRoot("faviconSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIDesignFaviconSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIDesignFaviconSettings
	{

		private byte[] faviconBytes;

		/// <summary>Gets or sets the bytes representing favicon.ico file.</summary>
		[XmlElement("faviconBytes", Namespace = "http://daldalio.com/adaxes")]
		public byte[] FaviconBytes
		{
			// Never returns null: a missing element reads back as an empty array.
			get { return faviconBytes ?? new byte[0]; }
			// A null value is stored as an empty array, so callers never see null after setting.
			set { faviconBytes = value ?? new byte[0]; }
		}

	}

	/// <summary>
	/// Class that stores information about logo that is displayed in the header of WebUI.
	/// </summary>
	[XmlRoot("logoSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIDesignLogoSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIDesignLogoSettings
	{

		private bool logoEnabled;
		private byte[] logoBytes;

		/// <summary>Gets or sets a value indicating whether logo should be displayed in the header of the pages.</summary>
		[XmlAttribute("logoEnabled")]
		public bool LogoEnabled
		{
			get { return logoEnabled; }
			set { logoEnabled = value; }
		}

		/// <summary>Gets or sets the bytes representing logo picture.</summary>
		[XmlElement("logoBytes", Namespace = "http://daldalio.com/adaxes")]
		public byte[] LogoBytes
		{
			// An unset logo reads back as an empty array rather than null.
			get { return logoBytes ?? new byte[0]; }
			set { logoBytes = value ?? new byte[0]; }
		}

	}

	[XmlRoot("helpSupportLinkSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIHelpSupportLinkSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHelpSupportLinkSettings
	{

		private AdmWebUILinkElementSettings helpLink = new AdmWebUILinkElementSettings();
		private AdmWebUILinkElementSettings supportLink = new AdmWebUILinkElementSettings();

		/// <summary>Gets the the settings of the 'Help' hyperlink that is being dispayed at the top of the pages.</summary>
		[XmlIgnore]
		public IAdmWebUILinkElementSettings HelpLink
		{
			get { return helpLink; }
		}

		/// <summary>Gets the the settings of the 'Support' hyperlink that is being dispayed at the top of the pages.</summary>
		[XmlIgnore]
		public IAdmWebUILinkElementSettings SupportLink
		{
			get { return supportLink; }
		}

		/// <summary>
		/// Both links are registered so the serialization passes reach them. base is not called
		/// here; the base implementation adds nothing.
		/// </summary>
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			children.Add(helpLink);
			children.Add(supportLink);
		}

		/// <summary>
		/// Gets or sets the the settings of the 'Help' hyperlink that is being dispayed at the top of the pages.
		/// </summary>
		[XmlElement("helpLink", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUILinkElementSettings HelpLinkInternal
		{
			get { return helpLink; }
			// The XML setter replaces the link object, so HelpLink returns the new instance
			// afterwards; null becomes a default link so HelpLink is never null.
			set { helpLink = value ?? new AdmWebUILinkElementSettings(); }
		}

		/// <summary>
		/// Gets or sets the the settings of the 'Support' hyperlink that is being dispayed at the top of the pages.
		/// </summary>
		[XmlElement("supportLink", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUILinkElementSettings SupportLinkInternal
		{
			get { return supportLink; }
			set { supportLink = value ?? new AdmWebUILinkElementSettings(); }
		}

	}

	[XmlRoot("homepageChartsSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIHomePageChartsSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePageChartsSettings
	{
		private bool enabled;
		/// <summary>
		/// The XmlIgnore Charts property and ChartsInternal share this one instance; the interop
		/// view sees whatever the serializer assigns.
		/// </summary>
		private HomePage.AdmWebUIHomePageChartItemsCollection charts = new HomePage.AdmWebUIHomePageChartItemsCollection();

		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		[XmlIgnore]
		public InteropHomePage.IAdmWebUIHomePageChartItemsCollection Charts
		{
			get { return charts; }
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			children.Add(charts);
		}

		[XmlArray("charts", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Type = typeof(HomePage.AdmWebUIHomePageChartItem))]
		public HomePage.AdmWebUIHomePageChartItemsCollection ChartsInternal
		{
			get { return charts; }
			// A missing charts element becomes an empty collection, so Charts is never null.
			set { charts = value ?? new HomePage.AdmWebUIHomePageChartItemsCollection(); }
		}
	}

	[XmlRoot("homepageCardsSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIHomePageCardsSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePageCardsSettings2
	{
		private HomePage.AdmWebUIPasswordSelfServicePaneSettings passwordSelfServicePane =
			new HomePage.AdmWebUIPasswordSelfServicePaneSettings();
		private HomePage.AdmWebUIChangePasswordPaneSettings changePasswordPane = new HomePage.AdmWebUIChangePasswordPaneSettings();
		private HomePage.AdmWebUIHomePagePaneSettings myAccountPane = new HomePage.AdmWebUIHomePagePaneSettings();
		private HomePage.AdmWebUIHomePagePaneSettings multifactorAuthenticationPane = new HomePage.AdmWebUIHomePagePaneSettings();

		[XmlIgnore]
		public InteropHomePage.IAdmWebUIHomePagePaneSettings PasswordSelfServicePane
		{
			get { return passwordSelfServicePane; }
		}

		[XmlIgnore]
		public InteropHomePage.IAdmWebUIChangePasswordPaneSettings ChangePasswordPane
		{
			get { return changePasswordPane; }
		}

		[XmlIgnore]
		public InteropHomePage.IAdmWebUIHomePagePaneSettings MyAccountPane
		{
			get { return myAccountPane; }
		}

		[XmlIgnore]
		public InteropHomePage.IAdmWebUIHomePagePaneSettings MultifactorAuthenticationPane
		{
			get { return multifactorAuthenticationPane; }
		}

		/// <summary>
		/// The body is empty; the method exists to satisfy IAdmWebUIHomePageCardsSettings2.
		/// </summary>
		public void PingIAdmWebUIHomePageCardsSettings2()
		{}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			// All four panes are added so that references inside each pane are handled during both
			// serialization passes.
			children.Add(passwordSelfServicePane);
			children.Add(changePasswordPane);
			children.Add(myAccountPane);
			children.Add(multifactorAuthenticationPane);
		}

		[XmlElement("passwordSelfServicePane", Namespace = "http://daldalio.com/adaxes")]
		public HomePage.AdmWebUIPasswordSelfServicePaneSettings PasswordSelfServicePaneInternal
		{
			get
			{
				return passwordSelfServicePane;
			}
			set
			{
				// A missing pane element becomes a default pane, so the interop getters never
				// return null.
				passwordSelfServicePane = value ?? new HomePage.AdmWebUIPasswordSelfServicePaneSettings();
			}
		}

		[XmlElement("changePasswordPane", Namespace = "http://daldalio.com/adaxes")]
		public HomePage.AdmWebUIChangePasswordPaneSettings ChangePasswordPaneInternal
		{
			get
			{
				return changePasswordPane;
			}
			set
			{
				changePasswordPane = value ?? new HomePage.AdmWebUIChangePasswordPaneSettings();
			}
		}

		[XmlElement("myAccountPane", Namespace = "http://daldalio.com/adaxes")]
		public HomePage.AdmWebUIHomePagePaneSettings MyAccountPaneInternal
		{
			get
			{
				return myAccountPane;
			}
			set
			{
				myAccountPane = value ?? new HomePage.AdmWebUIHomePagePaneSettings();
			}
		}

		[XmlElement("multifactorAuthenticationPane", Namespace = "http://daldalio.com/adaxes")]
		public HomePage.AdmWebUIHomePagePaneSettings MultifactorAuthenticationPaneInternal
		{
			get
			{
				return multifactorAuthenticationPane;
			}
			set
			{
				multifactorAuthenticationPane = value ?? new HomePage.AdmWebUIHomePagePaneSettings();
			}
		}
	}

	[XmlRoot("homepageContentSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIHomePageContentSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePageContentSettings
	{
		private HomePage.AdmWebUIHomePageContentItemsCollection contentItems = new HomePage.AdmWebUIHomePageContentItemsCollection();

		[XmlIgnore]
		public InteropHomePage.IAdmWebUIHomePageContentItemsCollection ContentItems
		{
			get { return contentItems; }
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			children.Add(contentItems);
		}

		[XmlArray(ElementName = "items", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add")]
		public HomePage.AdmWebUIHomePageContentItemHolder[] ContentItemsInternal
		{
			// Serialized as holder objects rather than as the collection itself; every read builds
			// a new array from the current items.
			get
			{
				return contentItems.ToItemHolders();
			}
			set
			{
				// Rebuilds the existing collection in place, so the ContentItems reference stays
				// valid across deserialization.
				contentItems.RestoreFromHolders(value);
			}
		}
	}

	[XmlRoot("homepageHeaderSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIHomePageHeaderSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIHomePageHeaderSettings
	{
		private bool displayUserInfoEnabled;

		[XmlAttribute("displayUserInfoEnabled")]
		public bool DisplayUserInfoEnabled
		{
			get { return displayUserInfoEnabled; }
			set { displayUserInfoEnabled = value; }
		}
	}

	[XmlRoot("linkElementSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUILinkElementSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUILinkElementSettings
	{

		private bool displayEnabled;
		private string url;
		private string hintText;
		private string text;
		private bool targetBlankEnabled;

		/// <summary>
		/// Gets or sets a value indicating whether hyperlink should be dispayed.
		/// </summary>
		[XmlAttribute("displayEnabled")]
		public bool DisplayEnabled
		{
			get { return displayEnabled; }
			set { displayEnabled = value; }
		}

		/// <summary>Gets or sets the target URL for the hyperlink.</summary>
		[XmlAttribute("url")]
		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		/// <summary>Gets or sets the hint text for the hyperlink,</summary>
		[XmlAttribute("hintText")]
		public string HintText
		{
			get { return hintText; }
			set { hintText = value; }
		}

		/// <summary>Gets or sets the displayed text for the hyperlink.</summary>
		[XmlAttribute("text")]
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>Gets or sets a value indicating whether the 'target="_blank"' is specified for the hyperlink.</summary>
		[XmlAttribute("targetBlankEnabled")]
		public bool TargetBlankEnabled
		{
			get { return targetBlankEnabled; }
			set { targetBlankEnabled = value; }
		}

	}

	[XmlRoot("managementExecutionLogSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIManagementExecutionLogSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIManagementExecutionLogSettings
	{
		private ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM executionLogDisplayMode;
		private ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM executionLogExpandMode;

		/// <summary>
		/// The enum is hidden from XML and stored as an int through
		/// ExecutionLogDisplayModeInternal.
		/// </summary>
		[XmlIgnore]
		public ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM ExecutionLogDisplayMode
		{
			get { return executionLogDisplayMode; }
			set { executionLogDisplayMode = value; }
		}

		[XmlIgnore]
		public ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM ExecutionLogExpandMode
		{
			get { return executionLogExpandMode; }
			set { executionLogExpandMode = value; }
		}

		[XmlAttribute("executionLogDisplayMode")]
		public int ExecutionLogDisplayModeInternal
		{
			get
			{
				return (int)executionLogDisplayMode;
			}
			set
			{
				// The cast does not check the value, so an out-of-range number in the XML is kept
				// as an undefined enum value.
				executionLogDisplayMode = (ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM)value;
			}
		}

		[XmlAttribute("executionLogExpandMode")]
		public int ExecutionLogExpandModeInternal
		{
			get
			{
				return (int)executionLogExpandMode;
			}
			set
			{
				// Same unchecked cast as the display mode: any integer in the XML is accepted.
				executionLogExpandMode = (ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM)value;
			}
		}

	}

	[XmlRoot("managementFormsViewsSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIManagementFormsViewsSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIManagementFormsViewsSettings
	{
		private Base.AdmWebUIObjectTypeConfigurationsCollection objectTypes = new Base.AdmWebUIObjectTypeConfigurationsCollection();

		[XmlIgnore]
		public InteropBase.IAdmWebUIObjectTypeConfigurationsCollection ObjectTypes
		{
			get { return objectTypes; }
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			children.Add(objectTypes);
		}

		[XmlArray("objectTypes", Namespace = "http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Type = typeof(Base.AdmWebUIObjectTypeConfiguration))]
		public Base.AdmWebUIObjectTypeConfigurationsCollection ObjectTypesInternal
		{
			get { return objectTypes; }
			// A missing objectTypes element becomes an empty collection, so ObjectTypes is never
			// null.
			set { objectTypes = value ?? new Base.AdmWebUIObjectTypeConfigurationsCollection(); }
		}
	}
}
