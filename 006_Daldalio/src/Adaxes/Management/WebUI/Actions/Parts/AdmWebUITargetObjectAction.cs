using System;
using System.Xml.Serialization;
using ADM_WEBUI_TARGETGROUPSELECTION_ENUM = Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions.ADM_WEBUI_TARGETGROUPSELECTION_ENUM;
using AdmWebUIColumnSettingsCustomization = Daldalio.Adaxes.Management.WebUI.Base.AdmWebUIColumnSettingsCustomization;
using AdmWebUIGroupFilterSettings = Daldalio.Adaxes.Management.WebUI.Base.AdmWebUIGroupFilterSettings;
using IAfterDeserializationContext = Daldalio.Adaxes.Management.WebUI.IAfterDeserializationContext;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Specifies settings used to update the
	/// <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetObjectAction"/> object's
	/// properties.
	/// </summary>
	/// <remarks><para>
	/// See <see cref="AdmWebUITaskAction"/> for a description of the Ads Path syntax.
	/// Reserved Ads Paths declared in <see cref="AdmWebUIAction"/> are available for use
	/// in this element.
	/// </para><para>
	/// This element contains these child elements:
	/// </para><list type="table">
	/// <listheader>
	/// <term>Element</term>
	/// <description>Description</description>
	/// </listheader>
	/// <item>
	/// <description><see cref="AdmWebUITargetObjectSelection"/></description>
	/// <description>Specifies settings used to update the <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetObjectSelection"/> object's properties</description>
	/// </item>
	/// </list></remarks>
	public abstract class AdmWebUITargetObjectAction : AdmWebUIAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUITargetObjectAction"/>
		/// class.
		/// </summary>
		protected AdmWebUITargetObjectAction()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUITargetObjectAction"/>
		/// class with the specified values.
		/// </summary>
		/// <param name="id">The GUID of the action.</param>
		/// <param name="displayName">The display name of the action.</param>
		/// <param name="description">A detailed description of the action.</param>
		/// <param name="confirmation">A confirmation alert that is displayed in the web UI.</param>
		/// <param name="enabled">
		///  Indicates whether the action can be applied to any of the objects and containers
		///  in the directory tree (if this setting is <c>true</c>) or to objects of a specific
		///  class only (if this setting is <c>false</c>).
		/// </param>
		/// <exception cref="ArgumentException">
		/// <para>
		/// <paramref name="id"/> equals <see cref="System.Guid.Empty"/>.
		/// </para>-or-<para>
		/// <paramref name="displayName"/> is <see langword="null"/>.
		/// </para>-or-<para>
		/// <paramref name="displayName"/> is an empty string ("").
		/// </para>
		/// </exception>
		protected AdmWebUITargetObjectAction(
			Guid id,
			string displayName,
			string description,
			string confirmation,
			bool enabled
			)
			: base(id, displayName, description, confirmation, enabled)
		{}

		#endregion

		#region Serializable members

		/// <summary>
		/// Base children are added first, then the object selection, so subclasses append after
		/// both.
		/// </summary>
		protected override void AddChildContainers(System.Collections.Generic.IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null) throw new System.ArgumentNullException("children");

			base.AddChildContainers(children);

			children.Add(targetObjectSelection);
		}

		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetObjectSelection TargetObjectSelection
		{
			get { return this.targetObjectSelection; }
		}

		[XmlElement("targetObjectSelection", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUITargetObjectSelection TargetObjectSelectionInternal
		{
			get { return this.targetObjectSelection; }
			// Null is replaced with a default selection to keep the child list and
			// TargetObjectSelection non-null.
			set { this.targetObjectSelection = value ?? new AdmWebUITargetObjectSelection(); }
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private AdmWebUITargetObjectSelection targetObjectSelection
			= new AdmWebUITargetObjectSelection();

		#endregion
	}
}
