using System;
using System.Xml.Serialization;
using AdmWebUIColumnSettingsCustomization = Daldalio.Adaxes.Management.WebUI.Base.AdmWebUIColumnSettingsCustomization;
using AdmWebUIConfigurationSettingsContainer = Daldalio.Adaxes.Management.WebUI.AdmWebUIConfigurationSettingsContainer;
using AdmWebUIGroupFilterSettings = Daldalio.Adaxes.Management.WebUI.Base.AdmWebUIGroupFilterSettings;
using IAfterDeserializationContext = Daldalio.Adaxes.Management.WebUI.IAfterDeserializationContext;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Specifies settings used to customizes the
	/// <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetObjectContainerFormAction"/>
	/// object's properties.
	/// </summary>
	/// <remarks><para>
	/// See <seealso cref="AdmWebUITaskAction"/> for a description of the Ads Path syntax.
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
	/// <description><see cref="AdmWebUIFormCustomization"/></description>
	/// <description>Specifies customization for a standard form.</description>
	/// </item>
	/// </list></remarks>
	public abstract class AdmWebUITargetObjectContainerFormAction : AdmWebUITargetObjectContainerAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUITargetObjectContainerFormAction"/>
		/// class.
		/// </summary>
		protected AdmWebUITargetObjectContainerFormAction()
		{}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmWebUITargetObjectContainerFormAction"/> class with the specified
		/// values.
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
		protected AdmWebUITargetObjectContainerFormAction(
			Guid id
			, string displayName
			, string description
			, string confirmation
			, bool enabled
			) : base(id, displayName, description, confirmation, enabled)
		{}

		#endregion

		#region Serializable members

		/// <summary>
		/// Form customization comes last, after the object and container selections added by the
		/// bases.
		/// </summary>
		protected override void AddChildContainers(System.Collections.Generic.IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null) throw new System.ArgumentNullException("children");

			base.AddChildContainers(children);

			children.Add(formCustomization);
		}

		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.Actions.IAdmWebUIFormCustomization FormCustomization
		{
			get { return this.formCustomization; }
		}

		/// <summary>
		/// Specifies customization for a standard form.
		/// </summary>
		[XmlElement("formCustomization", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUIFormCustomization FormCustomizationInternal
		{
			get { return this.formCustomization; }
			// A missing element becomes a default form customization and is never null.
			set { this.formCustomization = value ?? new AdmWebUIFormCustomization(); }
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private AdmWebUIFormCustomization formCustomization = new AdmWebUIFormCustomization();

		#endregion
	}
}
