using System;
using System.Xml.Serialization;
using AdmWebUIDirectoryObjectView = Daldalio.Adaxes.Management.WebUI.Sections.AdmWebUIDirectoryObjectView;
using IAfterDeserializationContext = Daldalio.Adaxes.Management.WebUI.IAfterDeserializationContext;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Specifies settings used to update the <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUIViewCustomization"/>
	/// object's properties.
	/// </summary>
	/// <remarks>
	/// This element contains these child elements:
	/// <list type="table">
	/// <listheader>
	/// <term>Element</term>
	/// <description>Description</description>
	/// </listheader>
	/// <item>
	/// <description><see cref="Sections.AdmWebUIDirectoryObjectView" /></description>
	/// <description>Customization settings for the object view</description>
	/// </item>
	/// </list>
	/// </remarks>
	public class AdmWebUIViewCustomization
		: AdmWebUIConfigurationSettingsContainer
		, Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions.IAdmWebUIViewCustomization
	{
		#region Runtime interface

		/// <summary>
		/// Gets or sets the value of the <c>overrideDefaults</c> attribute.
		/// </summary>
		/// <remarks>
		/// If the <c>overrideDefaults</c> attribute is set to <c>false</c>, default view customization
		/// settings are used and the view customization settings specified in the containing
		/// elements are ignored.
		/// </remarks>
		[XmlAttribute("overrideDefaults")]
		public bool OverrideDefaults
		{
			get { return overrideDefaults; }
			set { overrideDefaults = value; }
		}

		/// <summary>
		/// Read-only for callers; it returns the same instance that is serialized and registered as
		/// a child container.
		/// </summary>
		[XmlIgnore]
		public Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections.IAdmWebUIDirectoryObjectView CustomizedView
		{
			get { return customizedView; }
		}

		#endregion

		#region Serializable members

		/// <summary>
		/// The view is registered as a child container so container-wide processing reaches it; the
		/// field is never null.
		/// </summary>
		protected override void AddChildContainers(System.Collections.Generic.IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null) throw new System.ArgumentNullException("children");

			children.Add(customizedView);
		}

		/// <summary>
		/// Customization settings for the object view.
		/// </summary>
		/// <remarks>
		/// To customize the view, extract its contents into your web application and update your
		/// web ViewSettings.xml file. See <seealso cref="AdmWebUISection"/> for a description of
		/// ViewSettings.
		/// </remarks>
		[XmlElement("customizedView", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUIDirectoryObjectView CustomizedViewInternal
		{
			get { return customizedView; }
			// A missing or null element is replaced with an empty view, so CustomizedView and
			// AddChildContainers never see null.
			set { customizedView = value ?? new AdmWebUIDirectoryObjectView(); }
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private bool overrideDefaults;
		private AdmWebUIDirectoryObjectView customizedView = new AdmWebUIDirectoryObjectView();

		#endregion
	}
}
