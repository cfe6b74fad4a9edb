using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using AdmWebUIConfigurationSettingsContainer = Daldalio.Adaxes.Management.WebUI.AdmWebUIConfigurationSettingsContainer;
using AdmWebUIDirectoryObjectView = Daldalio.Adaxes.Management.WebUI.Sections.AdmWebUIDirectoryObjectView;
using IAfterDeserializationContext = Daldalio.Adaxes.Management.WebUI.IAfterDeserializationContext;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Specifies settings used to update the
	/// <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetGroupSelection"/> object's
	/// properties.
	/// </summary>
	/// <remarks><para>
	/// See <seealso cref="AdmWebUITaskAction"/> for a description of the Ads Path syntax.
	/// Reserved Ads Paths declared in <see cref="AdmWebUITargetGroupSelection"/> are available
	/// for use in this element.
	/// </para><para>
	/// This element contains these child elements:
	/// </para><list type="table">
	/// <listheader>
	/// <term>Element</term>
	/// <description>Description</description>
	/// </listheader>
	/// <item>
	/// <description><see cref="Base.AdmWebUIGroupFilterSettings"/></description>
	/// <description>Specifies additional customization for the filtering of groups</description>
	/// </item>
	/// <item>
	/// <description><see cref="Base.AdmWebUIColumnSettingsCustomization"/></description>
	/// <description>Specifies customization for directory tree columns</description>
	/// </item>
	/// </list></remarks>
	public class AdmWebUITargetGroupSelection
		: AdmWebUIConfigurationSettingsContainer
		, Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetGroupSelection2
	{
		#region Runtime interface

		/// <summary>
		/// Runtime view of the selection type; XML reads and writes it as an integer through
		/// SelectionTypeInternal, so this property is kept out of serialization.
		/// </summary>
		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_TARGETGROUPSELECTION_ENUM SelectionType
		{
			get { return selectionType; }
			set { selectionType = value; }
		}

		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference SpecificGroup
		{
			get { return specificGroup; }
			set
			{
				// Any caller-supplied reference is converted to the concrete AdmObjectReference,
				// since the field stores only that type and SpecificGroupInternal calls Serialize
				// on it.
				specificGroup = (value == null) ? null
					: Daldalio.Adaxes.Adsi.AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		/// <summary>
		/// Indicates whether admins are allowed to select multiple groups for the action.
		/// </summary>
		[XmlAttribute("multipleSelectionEnabled")]
		public bool MultipleSelectionEnabled
		{
			get { return multipleSelectionEnabled; }
			set { multipleSelectionEnabled = value; }
		}

		[XmlAttribute("baseContainerEnabled")]
		public bool BaseContainerEnabled
		{
			get { return baseContainerEnabled; }
			set { baseContainerEnabled = value; }
		}

		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference BaseContainer
		{
			get { return baseContainer; }
			set
			{
				// Same conversion as SpecificGroup; null clears the container so no baseContainer
				// attribute is written.
				baseContainer = (value == null) ? null
					: Daldalio.Adaxes.Adsi.AdmObjectReference.ToAdmObjectReference(value);
			}
		}

		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base.IAdmWebUIGroupFilterSettings FilterSettings
		{
			// A null field is never exposed: callers get a fresh default object, but changes to it
			// are not kept unless it is assigned back. The XML element stays absent while the
			// field is null.
			get { return filterSettings ?? new Base.AdmWebUIGroupFilterSettings(); }
			// The cast throws InvalidCastException for any other implementation of the interface;
			// null is accepted and removes the element.
			set { filterSettings = (Base.AdmWebUIGroupFilterSettings)value; }
		}

		[XmlAttribute("autoStartSearchEnabled")]
		public bool AutoStartSearchEnabled
		{
			get { return autoStartSearchEnabled; }
			set { autoStartSearchEnabled = value; }
		}

		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base.IAdmWebUIColumnSettingsCustomization ColumnsCustomization
		{
			// Same rule as FilterSettings: a default object is returned but not stored, so the
			// columnsCustomization element stays absent until a value is assigned.
			get { return columnsCustomization ?? new Base.AdmWebUIColumnSettingsCustomization(); }
			set { columnsCustomization = (Base.AdmWebUIColumnSettingsCustomization)value; }
		}


		#endregion

		#region Ping member

		public void PingIAdmWebUITargetGroupSelection2()
		{}

		#endregion

		#region Serializable members

		/// <summary>
		/// Called after XML load so that both stored references can be queued for resolution; the
		/// base class runs first.
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context == null) throw new ArgumentNullException("context");

			base.AfterDeserialization(context);
			// Only non-null references are queued, because either attribute may be missing from
			// the XML.
			if (SpecificGroup != null) context.AddAdmObjectReferencesToResolve(specificGroup);
			if (BaseContainer != null) context.AddAdmObjectReferencesToResolve(baseContainer);
		}

		/// <summary>
		/// Gets or sets the value of the <c>specificGroup</c> attribute.
		/// </summary>
		/// <remarks>
		/// A Reserved Ads Path declared in <see cref="AdmWebUIAction"/> is available for use
		/// in this attribute.
		/// </remarks>
		[XmlAttribute("specificGroup")]
		public string SpecificGroupInternal
		{
			// A null reference returns null, and XmlSerializer then omits the attribute.
			get { return (specificGroup != null) ? specificGroup.Serialize() : null; }
			set { specificGroup = (value == null) ? null : new Adaxes.Adsi.AdmObjectReference(value); }
		}

		/// <summary>
		/// Gets or sets the value of the <c>baseContainer</c> attribute.
		/// </summary>
		/// <remarks>
		/// A Reserved Ads Path declared in <see cref="AdmWebUIAction"/> is available for use
		/// in this attribute.
		/// </remarks>
		[XmlAttribute("baseContainer")]
		public string BaseContainerInternal
		{
			get { return (baseContainer != null) ? baseContainer.Serialize() : null; }
			set { baseContainer = (value == null) ? null : new Adaxes.Adsi.AdmObjectReference(value); }
		}

		/// <summary>
		/// Gets or sets the value of the <c>selectionType</c> attribute.
		/// </summary>
		/// <remarks>
		/// <list type="bullet">
		/// <listheader>
		/// <description>Valid values:</description>
		/// </listheader>
		/// <item>
		/// <term>0</term>
		/// <description>The administrator is allowed to select any group.</description>
		/// </item>
		/// <item>
		/// <term>1</term>
		/// <description>
		/// The administrator is allowed to select a group that contains the authenticated
		/// user as a member.
		/// </description>
		/// </item>
		/// <item>
		/// <term>2</term>
		/// <description>The task will be applied to a predefined group.</description>
		/// </item>
		/// </list>
		/// </remarks>
		[XmlAttribute("selectionType")]
		public int SelectionTypeInternal
		{
			get { return (int)selectionType; }
			// The integer is cast without a range check, so a value outside 0 to 2 is stored as
			// given.
			set { selectionType = (ADM_WEBUI_TARGETGROUPSELECTION_ENUM)value; }
		}

		/// <summary>
		/// Specifies customization for the filtering of directory tree groups that are available
		/// for the administrator's selection and can be filtered in the <b>Select Group</b> dialog
		/// by:
		/// <list type="bullet">
		/// <item><description>object type</description></item>
		/// <item>
		/// <description>boolean security setting (applied only if the object is a group)</description>
		/// </item>
		/// </list>
		/// </summary>
		/// <remarks>
		/// See <seealso cref="AdmWebUIGroupFilterSettings"/> for a full set of element's properties.
		/// This full set must be specified, including the boolean security setting.
		/// </remarks>
		[XmlElement("filterSettings", Namespace = "http://daldalio.com/adaxes")]
		public Base.AdmWebUIGroupFilterSettings FilterSettingsInternal
		{
			get { return filterSettings; }
			set { filterSettings = value; }
		}

		/// <summary>
		/// Specifies customization for the columns that are available in the <b>Select Group</b>
		/// dialog.
		/// </summary>
		[XmlElement("columnsCustomization", Namespace = "http://daldalio.com/adaxes")]
		public Base.AdmWebUIColumnSettingsCustomization ColumnsCustomizationInternal
		{
			get { return columnsCustomization; }
			set { columnsCustomization = value; }
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_TARGETGROUPSELECTION_ENUM selectionType;
		private Adaxes.Adsi.AdmObjectReference specificGroup;
		private bool multipleSelectionEnabled;
		private bool baseContainerEnabled;
		private Adaxes.Adsi.AdmObjectReference baseContainer;
		private Base.AdmWebUIGroupFilterSettings filterSettings;
		/// <summary>
		/// Auto-start search defaults to true, so the attribute must be written as false to turn it
		/// off.
		/// </summary>
		private bool autoStartSearchEnabled = true;
		private Base.AdmWebUIColumnSettingsCustomization columnsCustomization;

		#endregion
	}
}
