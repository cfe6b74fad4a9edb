using System;
using System.Xml.Serialization;
using IAfterDeserializationContext = Daldalio.Adaxes.Management.WebUI.IAfterDeserializationContext;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Specifies settings used to update the
	/// <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetObjectContainerAction"/> object's
	/// properties.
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
	/// <item><description>
	///  <see cref="AdmWebUITargetContainerSelection"/>
	/// </description><description>
	///  Specifies settings used to update the
	/// 	<see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetContainerSelection"/>
	/// 	object's properties
	/// </description></item>
	/// </list></remarks>
	public abstract class AdmWebUITargetObjectContainerAction : AdmWebUITargetObjectAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUITargetObjectContainerAction"/>
		/// class.
		/// </summary>
		protected AdmWebUITargetObjectContainerAction()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUITargetObjectContainerAction"/>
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
		protected AdmWebUITargetObjectContainerAction(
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
		/// Appends the container selection after everything the object-action base registers.
		/// </summary>
		protected override void AddChildContainers(System.Collections.Generic.IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null) throw new System.ArgumentNullException("children");

			base.AddChildContainers(children);

			children.Add(targetContainerSelection);
		}

		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetContainerSelection TargetContainerSelection
		{
			get { return this.targetContainerSelection; }
		}

		[XmlElement("targetContainerSelection", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUITargetContainerSelection TargetContainerSelectionInternal
		{
			get { return this.targetContainerSelection; }
			// Null is replaced with a default to keep TargetContainerSelection and the child list
			// non-null.
			set { this.targetContainerSelection = value ?? new AdmWebUITargetContainerSelection(); }
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private AdmWebUITargetContainerSelection targetContainerSelection
			= new AdmWebUITargetContainerSelection();

		#endregion
	}
}
